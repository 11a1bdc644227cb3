/*
 * Fills a TMP dropdown with the screen's distinct resolutions, sorted by width then height, and
 * applies the picked one along with the full-screen toggle. The lists are static, so they are
 * shared by every instance and rebuilt by each Awake.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Objects.Scripts
{
public class ResolutionPickerScript : MonoBehaviour
{
    private TMP_Dropdown dropdown;
    public Toggle FullScreenToggle;
    static string[] resPresentation;
    static Resolution[] availResolutions;

    void Awake()
    {
        dropdown = GetComponent<TMP_Dropdown>();
        StoreAvailableResolutions();
    }

    void Start()
    {
        foreach (var res in availResolutions)
        {
            dropdown.options.Add(new TMP_Dropdown.OptionData(res.width + "x" + res.height));
        }
        
        // IndexOf compares the whole Resolution, refresh rate included, and gives -1 when nothing
        // matches. Options are appended to whatever the dropdown already holds.
        dropdown.value = System.Array.IndexOf(availResolutions, Screen.currentResolution);
    }

    public void SetResolutionByIndex()
    {
        var i = dropdown.value;
        // The resolution is first set full screen, and then the toggle decides the final
        // full-screen state.
        Screen.SetResolution(availResolutions[i].width, availResolutions[i].height,
            true);
        Screen.fullScreen = FullScreenToggle.isOn;
    }

    public void ToggleFullScreen()
    {
        Screen.fullScreen = FullScreenToggle.isOn;
    }

    /// <summary>
    /// This removes duplicate reports that are actually the same size
    /// and stores them in class fields.
    /// </summary>
    private static void StoreAvailableResolutions()
    {
        // Only widths above 1024 and heights of 720 or more pass, so 1024x768 is dropped.
        IEnumerable<Resolution> set = Screen.resolutions.Where(r => r.width > 1024 && r.height > 719);
        Dictionary<string, Resolution> unique = new Dictionary<string, Resolution>();
        foreach (var r in set)
        {
            // Entries of the same size collapse to one, whatever their refresh rate, and the last
            // one wins.
            unique[r.width + "x" + r.height] = r;
        }

        List<string> keys = unique.Keys.ToList();
        // Example order: 1280x720, then 1280x800, then 1366x768.
        keys.Sort((a, b) =>
        {
            var i = unique[a].width.CompareTo(unique[b].width);
            if (i != 0) return i;
            return unique[a].height.CompareTo(unique[b].height);
        });
        availResolutions = new Resolution[keys.Count];
        resPresentation = new string[keys.Count];
        for (int i = 0; i < keys.Count; i++)
        {
            resPresentation[i] = keys[i];
            availResolutions[i] = unique[keys[i]];
        }
    }
}
}
