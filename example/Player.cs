using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Acts for the player only as taps would: it waits for a page or dialog to be shown, then invokes
/// its buttons' events or types into its input fields.
/// </summary>
public static class Player
{
    public static int MaxFrames = 3000;

    /// <summary>Runs frames until the condition holds; throws when it never does.</summary>
    public static void Until(Func<bool> condition, string what)
    {
        if (!EngineHost.RunUntil(condition, MaxFrames))
            throw new TimeoutException("Never reached: " + what + " (scene " + EngineHost.ActiveScene + ", shown: " + Shown() + ")"
                + string.Concat(EngineHost.Exceptions.Select(e => "\n" + e)));
    }

    /// <summary>The page or dialog of that class, once it is fully shown and its Start has run.</summary>
    public static T Wait<T>() where T : PresenterBase
    {
        T found = null;
        Until(() => (found = Find<T>()) != null && found.displayState == DisplayState.Show && !SingletonMonoBehaviour<UIManager>.Instance.isUIChangingOrGuarding, typeof(T).Name);
        EngineHost.Step();
        return found;
    }

    public static T Find<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(x => x.gameObject.activeInHierarchy);

    /// <summary>Taps the button held in the presenter's serialized field.</summary>
    public static void Tap(Component owner, string buttonField)
    {
        var button = (Button)Scenes.Get(owner, buttonField);
        button.onClick.Invoke();
        EngineHost.Step();
    }

    /// <summary>Types into the input field held in that field, then leaves it, which ends the edit.</summary>
    public static void Type(Component owner, string inputField, string text)
    {
        var field = (InputField)Scenes.Get(owner, inputField);
        field.ActivateInputField();
        field.text = text;
        field.DeactivateInputField();
    }

    /// <summary>The pages and dialogs now on screen, by class name.</summary>
    public static string Shown() => string.Join(", ", UnityEngine.Object.FindObjectsOfType<PresenterBase>()
        .Where(x => x.gameObject.activeInHierarchy).Select(x => x.GetType().Name));
}
