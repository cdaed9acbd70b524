/*
 * Shows chat notices in a child NGUIHTML view that holds at most two lines. AddMsg shows text at
 * once while the UITextList has fewer than two lines, and otherwise queues it. Update then shows
 * one queued message per frame, and only when more than a second has passed since the last one was
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class UIChatMsgNotice : MonoBehaviour
{
    public UITextList mTextList;
    private Queue<string> mUnsovledMsg;
    private float mLastAddTime;
    private int mMaxLine;
    private NGUIHTML html;
    private Queue<string> htmlQueue;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddMsg(string text)
    {
        if (this.mTextList.TotalLines < this.mMaxLine)
        {
            this.addText2Html(text);
            this.mLastAddTime = Time.time;
        }
        else
        {
            this.mUnsovledMsg.Enqueue(text);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        this.mUnsovledMsg = new Queue<string>();
        this.mLastAddTime = 0f;
        this.mMaxLine = 2;
        this.htmlQueue = new Queue<string>(2);
        this.html = base.transform.GetComponentInChildren<NGUIHTML>();
        this.html.autoScroll = NGUIHTML.AutoScrollType.Fixed;
        this.html.autoScroll2BottomWhenFulled = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void addText2Html(string text)
    {
        // Keeps only the newest two messages: with two already held, the oldest is dropped before
        // the new one joins, and the view is rebuilt from the whole queue each time.
        if (this.htmlQueue.Count == this.mMaxLine)
        {
            this.htmlQueue.Dequeue();
        }
        this.htmlQueue.Enqueue(text);
        this.html.html = string.Join("<br>", this.htmlQueue.ToArray());
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        if ((this.mUnsovledMsg.Count <= 0) || ((Time.time - this.mLastAddTime) <= 1f))
        {
            return;
        }
        string text = this.mUnsovledMsg.Dequeue();
        this.mLastAddTime = Time.time;
        this.addText2Html(text);
    }
}
