/*
 * Reports when an animation clip starts and ends. SetAnimEvent adds events at time 0 and at the
 * clip's length that name OnAnimStart and OnAnimEnd, and Unity calls those methods on scripts of
 * the GameObject playing the clip. These methods pass the clip name to the OnAnimationStart and
 * OnAnimationEnd delegates, which callers set or clear. The component must sit on that same
 * GameObject, and DisallowMultipleComponent keeps it to one instance there.
 */
using System;
using UnityEngine;

[DisallowMultipleComponent]
public class QAnimation : MonoBehaviour
{
    public Action<string> OnAnimationStart;
    public Action<string> OnAnimationEnd;

    protected void Awake()
    {
    }

    /// <summary>
    /// set anim event (default add start and end event
    /// </summary>
    /// <param name="animClip"></param>
    public void SetAnimEvent(AnimationClip animClip)
    {
        if (null == animClip)
        {
            Debug.LogErrorFormat("animClip is null");
            return;
        }

        // Events are added to the clip asset itself, which all its users share. If either named
        // event is already present, neither is added, so calling this again for the same clip does
        // not stack events.
        AnimationEvent[] events = animClip.events;
        if (events != null)
        {
            bool has = false;
            foreach (var evt in events)
            {
                if (evt.functionName == "OnAnimStart" || evt.functionName == "OnAnimEnd")
                {
                    has = true;
                    break;
                }
            }

            if (has)
            {
                return;
            }
        }

        var playingClipName = animClip.name;
        AnimationEvent startEvent = new AnimationEvent();
        startEvent.time = 0;
        startEvent.functionName = "OnAnimStart";
        startEvent.stringParameter = playingClipName;

        // For example, a clip 2.5 seconds long gets its end event at 2.5.
        AnimationEvent endEvent = new AnimationEvent();
        endEvent.time = animClip.length; //动画末尾
        endEvent.functionName = "OnAnimEnd";
        endEvent.stringParameter = playingClipName; //动画参数

        animClip.AddEvent(startEvent);
        animClip.AddEvent(endEvent);
    }

    /// <summary>
    /// call when animation play start
    /// </summary>
    /// <param name="clipName"></param>
    protected void OnAnimStart(string clipName)
    {
        if (OnAnimationStart != null)
        {
            OnAnimationStart(clipName);
        }
    }

    /// <summary>
    /// call when animation play finish
    /// </summary>
    /// <param name="clipName"></param>
    protected void OnAnimEnd(string clipName)
    {
        // A null delegate makes the event do nothing, which FriendGreetComponent relies on to keep
        // a finished greet from ending again.
        if (OnAnimationEnd != null)
        {
            OnAnimationEnd(clipName);
        }
    }
}
