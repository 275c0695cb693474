// Stand-in for NGUI's UIButton, UIButtonColor, UIWidgetContainer, EventDelegate and DoNotObfuscateNGUI: a button whose
// click runs its onClick delegates.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class DoNotObfuscateNGUI : Attribute
{
}

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback _callback;

    public EventDelegate(Callback call)
    {
        _callback = call;
    }

    public void Execute()
    {
        _callback?.Invoke();
    }

    // Replaces whatever the list held with this one callback.
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        list.Clear();
        return Add(list, callback);
    }

    // Adds the callback unless the list already holds it.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate existing = list.Find(d => d._callback == callback);
        if (existing != null)
        {
            return existing;
        }
        EventDelegate added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate eventDelegate in list.ToArray())
        {
            eventDelegate.Execute();
        }
    }
}

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
    public Color defaultColor { get; set; } = Color.white;
}

public class UIButton : UIButtonColor, IPointerClickHandler
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick();
    }

    // NGUI's click message: an enabled button runs its onClick list.
    protected virtual void OnClick()
    {
        if (isActiveAndEnabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}
