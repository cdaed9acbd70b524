using UnityEngine;

/// <summary>
/// Chat line on a text input: a submitted, non-empty line is reported through onChatTextSubmit; the text list is
/// the channel the line belongs to.
/// </summary>
[RequireComponent(typeof(UIInput))]
public class ChatInput : MonoBehaviour
{
    public delegate void deleOnChatTextSubmit(string text);

    public UITextList TextList = null;
    public deleOnChatTextSubmit onChatTextSubmit = null;

    private UIInput mInput = null;

    public UIInput InputWidget
    {
        get
        {
            if (null == mInput)
            {
                mInput = GetComponent<UIInput>();
            }
            return mInput;
        }
    }

    // UIInput sends this when Return is pressed.
    void OnSubmit()
    {
        string text = InputWidget.text;
        if (!string.IsNullOrEmpty(text) && onChatTextSubmit != null)
        {
            onChatTextSubmit(text);
        }
    }

    public void ClearInput()
    {
        InputWidget.text = "";
    }
}
