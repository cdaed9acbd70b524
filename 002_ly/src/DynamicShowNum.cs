/*
 * Animates a UILabel from one integer to another like an odometer. Reset splits the changing low
 * digits into per-digit wheel items on a stack, with the highest changing digit on top, and keeps
 * the unchanged high digits of the target as a fixed prefix. Each Update renders the prefix plus
 * the wheels, spins every lower wheel one step, and moves only the top wheel toward its target.
 * Once the top wheel matches, its character joins the prefix and it is popped. When the stack
 * empties, the finish callback fires and the component disables itself.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 数字文本框动态显示，从当前数值不停增加到目标数值，
/// 用于战斗中实时显示伤害，支付前提示经费不足
/// </summary>
[RequireComponent(typeof(UILabel))]
public class DynamicShowNum : MonoBehaviour
{
    /// <summary>
    /// Wheel positions index this table: digit d sits at 2*d and a letter sits between consecutive
    /// digits, so one wheel turn has 20 positions, and positions wrap modulo 20.
    /// </summary>
    static readonly char[] SText = new char[] 
    { 
        '0', 'a', '1', 'b', '2', 'c', '3', 'd', '4', 'e', 
        '5', 'f', '6', 'g', '7', 'h', '8', 'i', '9', 'j' 
    };

    public class NumPlayItem
    {
        public int miCurrent;
        public int miTarget;

        public NumPlayItem(int iCurrent, int iTarget)
        {
            miCurrent = iCurrent;
            miTarget = iTarget;
        }

        /// <summary>
        /// Moves forward around the 20-position wheel by at most iValue; e.g. current 18, target 4
        /// gives distance 4+20-18=6, so one call lands on 19 and six calls reach 4.
        /// </summary>
        public void AddToTarget(int iValue)
        {
            // 计算1~10递增循环当前值到达目标值的最小增值
            int iDistance = miTarget >= miCurrent ? (miTarget - miCurrent) : 
                (miTarget + 20 - miCurrent); 
            if (iDistance > iValue)
            {
                iDistance = iValue;
            }
            miCurrent = (miCurrent + iDistance) % 20;
        }

        public void Add(int iValue)
        {
            miCurrent = (miCurrent + iValue) % 20;
        }

        public bool IsSame()
        {
            return miCurrent == miTarget;
        }
    }

    public delegate void OnPlayFinished(DynamicShowNum kCaller);

    UILabel mkLabel;
    Stack<NumPlayItem> mkPlayItems = new Stack<NumPlayItem>();
    string mstrPreText = string.Empty;

    public OnPlayFinished mkOnFinish;

    void Awake()
    {
    }

    void Init()
    {
        mkLabel = GetComponent<UILabel>();
        mkLabel.text = "0";
    }

    public void Reset(int iCurrent, int iTarget)
    {
        if (mkLabel == null)
        {
            Init();
        }

        mkPlayItems.Clear();
        mstrPreText = string.Empty;
        int iDiffValue = iTarget - iCurrent;
        int iTempOld = iCurrent;
        int iTempNew = iTarget;
        // The digit count comes from the difference; e.g. Reset(95, 123) has difference 28, so two
        // wheels are pushed, (10,6) then (18,4), and the leftover 1 becomes the prefix.
        for (int i = 0; i < iDiffValue.ToString().Length; i++)
        {
            int iOld = 0;
            if (iTempOld != 0)
            {
                int iMerge = (int)(iTempOld * 0.1f);
                iOld = iTempOld - iMerge * 10;
                iTempOld = iMerge;
            }

            int iMerge1 = (int)(iTempNew * 0.1f);
            int iNew = iTempNew - iMerge1 * 10;
            iTempNew = iMerge1;

            mkPlayItems.Push(new NumPlayItem(iOld * 2, iNew * 2));
        }

        if (iTempNew != 0)
        {
            mstrPreText = iTempNew.ToString();
        }

        mkLabel.text = iTarget.ToString();
        // Enabling restarts Update, which switches the component off after each finished run.
        enabled = true;
    }

    void Update()
    {
        // An Update with an empty stack, including one that runs before any Reset, fires
        // mkOnFinish and disables the component.
        if (mkPlayItems.Count != 0)
        {
            string strText = string.Empty;
            foreach (NumPlayItem kItem in mkPlayItems)
            {
                strText += SText[kItem.miCurrent];
            }
            mkLabel.text = mstrPreText + strText;
            if (mkPlayItems.Count > 1)
            {
                Stack<NumPlayItem>.Enumerator kEnumerator = mkPlayItems.GetEnumerator();
                kEnumerator.MoveNext();
                while (kEnumerator.MoveNext())  // 第一值(高位)播放到最后一步
                {
                    kEnumerator.Current.Add(1);
                }
            }

            NumPlayItem kCurrentItem = mkPlayItems.Peek();
            if (kCurrentItem.IsSame())
            {
                mstrPreText += SText[kCurrentItem.miTarget];
                mkPlayItems.Pop();
            }
            else
            {
                kCurrentItem.AddToTarget(1);
            }
        }
        else
        {
            if (mkOnFinish != null)
            {
                mkOnFinish(this);
            }
            enabled = false;
        }
    }
}
