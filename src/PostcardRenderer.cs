/*
 * Renders a camera image to a JPEG file under persistentDataPath and keeps a 256-square copy in a
 * shared static preview texture. RenderToJpeg activates the object and starts a coroutine. The
 * coroutine hides the listed objects, points both cameras at temporary 1024-square render textures
 * and waits two frames. It then reads the image back, writes the file and restores everything.
 * RenderingDone goes false at the start and true only after cleanup, so observers can wait on it.
 */
using Zenject;
using UniRx;
using UnityEngine;
using System.IO;
using System.Collections;
using UnityEngine.UI;

public class PostcardRenderer : MonoBehaviour
{
    [Inject]
    private GameSettings Settings;

    [Inject]
    private LocalizationService Localization;
    
    [SerializeField]
    private Camera m_imageCamera;

    [SerializeField]
    private Camera m_snapshotCamera;

    [SerializeField]
    private UnityEngine.UI.Image m_snapshot;

    public static string Filename { get; private set; } 
    public static Texture2D PreviewTexture { get; private set; } 

    [SerializeField]
    private GameObject[] m_objectsToHide;

    /// <summary>
    /// Starts with no value; SetValueAndForceNotify makes repeated renders notify even when the
    /// value has not changed.
    /// </summary>
    public ReactiveProperty<bool> RenderingDone = Observable.Never<bool>().ToReactiveProperty();

    [Inject]
    protected void Init()
    {
        // Filename is static, so whichever instance is injected sets the path that every caller
        // reads.
        Filename = Application.persistentDataPath + "/Screenshot.jpg";
    }

    public void RenderToJpeg()
    {
        RenderingDone.SetValueAndForceNotify(false);
        gameObject.SetActive(true);
        StartCoroutine(RenderFromCamera(Filename));
    }

    protected IEnumerator RenderFromCamera(string filename)
    {
        foreach( GameObject obj in m_objectsToHide )
        {
            obj.SetActive(false);
        }

        RenderTexture tmpImage = RenderTexture.GetTemporary(1024, 1024);
        RenderTexture tmpSnapshot = RenderTexture.GetTemporary(1024, 1024);
        m_imageCamera.targetTexture = tmpImage;
        m_snapshotCamera.targetTexture = tmpSnapshot;
        // Copies the material so setting its texture leaves the shared asset untouched; the copy is
        // destroyed and the shared one put back below.
        Material sharedMaterial = m_snapshot.material;
        m_snapshot.material = new Material(sharedMaterial);
        m_snapshot.material.mainTexture = m_snapshotCamera.targetTexture;

        // Unity doesnt write and something gets cleared if we dont wait
        yield return null;

        yield return null;

        // ReadPixels copies from the active render texture, so the image camera's target must be
        // made active first.
        RenderTexture.active = m_imageCamera.targetTexture;

        // Created with mipmaps so that a smaller mip level can be read for the preview below.
        Texture2D imageTexture = new Texture2D(1024, 1024, TextureFormat.ARGB32, true);
        imageTexture.ReadPixels(new Rect(0, 0, 1024, 1024), 0, 0);

        // The preview is created once and reused across renders and instances.
        if( PreviewTexture == null )
        {
            PreviewTexture = new Texture2D(256, 256, TextureFormat.ARGB32, false);
        }

        RenderTexture.active = null;
        // Mip level 2 of a 1024-square texture is 1024/4 = 256 on a side, which matches the
        // preview size exactly.
        PreviewTexture.SetPixels32(imageTexture.GetPixels32(2));
        PreviewTexture.Apply();

        try
        {
            // A write failure is only logged, and the cleanup below still runs.
            File.WriteAllBytes(filename, imageTexture.EncodeToJPG(90));
            Debug.Log("Wrote postcard to: " + filename);
        }
        catch( System.Exception e )
        {
            Debug.LogWarning(e);
        }
        Destroy(imageTexture);

        // Clears the texture reference, destroys the per-render material copy and then puts the
        // shared material back.
        m_snapshot.material.mainTexture = null;
        Destroy(m_snapshot.material);
        m_snapshot.material = sharedMaterial;

        m_snapshotCamera.targetTexture = null;
        m_imageCamera.targetTexture = null;
        
        RenderTexture.ReleaseTemporary(tmpImage);
        RenderTexture.ReleaseTemporary(tmpSnapshot);

        foreach( GameObject obj in m_objectsToHide )
        {
            obj.SetActive(true);
        }
        // Deactivates again, undoing the activation in RenderToJpeg.
        gameObject.SetActive(false);
        RenderingDone.SetValueAndForceNotify(true);
    }
}
