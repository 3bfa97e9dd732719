// Stands in for the cross-promotion native plugin: records each link and hands it to the OS.
using System.Collections.Generic;
using UnityEngine;

public static class XPromoPlugin
{
    public static readonly List<string> OpenedUrls = new List<string>();

    public static void openURL(string url)
    {
        OpenedUrls.Add(url);
        Application.OpenURL(url);
    }
}
