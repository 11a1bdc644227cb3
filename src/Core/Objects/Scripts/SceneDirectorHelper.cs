/*
 * Lets UI buttons drive the scene director's Next, Back and Option1 to Option5 calls. One flag
 * blocks a second press while a director call on the same helper is still running. On Awake it
 * deactivates the active root objects of its own scene.
 */
using System.Linq;
using Core.Arch;
using Core.Control.Directors;
using UnityEngine;

namespace Core.Objects.Scripts
{
/// <summary>
/// This script calls the SCENE DIRECTOR, it's a pretty stock script, probably doesn't need to be changed, but I'm sure you can find a good reason to.
/// </summary>
public class SceneDirectorHelper : MonoBehaviour
{
    private bool _alreadyPressed;

    void Awake()
    {
        SetGameObjectsInactive();
    }

    private void SetGameObjectsInactive()
    {
        var allGameObjects = FindObjectsOfType<GameObject>();
        // FindObjectsOfType returns only active objects, and the helper's own root object is among
        // those switched off.
        var rootGameObjects = allGameObjects.Where(go => go.scene == gameObject.scene && go.transform.parent == null);
        foreach (var go in rootGameObjects)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Test-and-set: the first call claims the flag and returns false; any call made before the
    /// flag is cleared returns true.
    /// </summary>
    bool AlreadyPressed()
    {
        if (_alreadyPressed) return true;
        _alreadyPressed = true;
        return false;
    }

    public void Next()
    {
        if (AlreadyPressed()) return;
        Singleton<SceneDirector>.Instance.Next(false);
        // The flag is cleared only after the director returns; if that call throws, every button
        // on this helper stays blocked.
        _alreadyPressed = false;
    }

    public void Back()
    {
        if (AlreadyPressed()) return;
        Singleton<SceneDirector>.Instance.Back();
        _alreadyPressed = false;
    }

    public void Option1()
    {
        if (AlreadyPressed()) return;
        Singleton<SceneDirector>.Instance.Option1();
        _alreadyPressed = false;
    }

    public void Option2()
    {
        if (AlreadyPressed()) return;
        Singleton<SceneDirector>.Instance.Option2();
        _alreadyPressed = false;
    }

    public void Option3()
    {
        if (AlreadyPressed()) return;
        Singleton<SceneDirector>.Instance.Option3();
        _alreadyPressed = false;
    }

    public void Option4()
    {
        if (AlreadyPressed()) return;
        Singleton<SceneDirector>.Instance.Option4();
        _alreadyPressed = false;
    }

    public void Option5()
    {
        if (AlreadyPressed()) return;
        Singleton<SceneDirector>.Instance.Option5();
        _alreadyPressed = false;
    }
}
}
