using UnityEngine;
using UnityEngine.UI;

/// <summary>Pooled "+amount" text that rises for Duration seconds, then goes back to its pool.</summary>
public class FloatingText : MonoBehaviour
{
    [SerializeField] private Text Text;
    public float Duration = 1f;
    public float Rise = 60f;

    private float left;

    public void FloatText(string text)
    {
        Text.text = text;
        left = Duration;
    }

    private void Update()
    {
        var p = transform.position;
        transform.position = new Vector3(p.x, p.y + Rise * Time.deltaTime / Duration, p.z);
        left -= Time.deltaTime;
        if (left <= 0) gameObject.SetActive(false);
    }
}
