/*
 * Declares length limits for activity notices and a class that decodes one notice from a
 * ByteArray. FromBin reads the index, type and remaining time, then four fixed-size string fields
 * whose widths come from the activity_msg constants. The read order and widths must match the
 * sender's layout.
 */
using UnityEngine;
using Net;

namespace zenvodor.app.activity
{
    public class activity_msg
    {
        //	내 선언	//
        public const int MAX_CAPTION_LENGTH = 18;
        public const int MAX_IMAGE_PATH_LENGTH = 255;
        public const int MAX_BUTTON_EVENT_LENGTH = 64;
        public const int MAX_BUTTON_TEXT_LENGTH = 15;
        public const int MAX_ACTIVITY_MSG_COUNT = 20;
    }

    // 활동메시지 공지사항 한개
    public class ActivityMsgForClient
    {
        public uint msg_idx;
        public byte msg_type;
        public uint left_time;
        public string caption;
        public string image_path;
        public string button_event;
        public string button_text;

        public void FromBin(ByteArray bin)
        {
            bin.Get_(out msg_idx);
            bin.Get_(out msg_type);
            bin.Get_(out left_time);
            // Each field is its maximum length plus one, so caption takes 19 bytes and image_path
            // takes 256.
            caption = bin.GetStringData((activity_msg.MAX_CAPTION_LENGTH + 1));
            image_path = bin.GetStringData((activity_msg.MAX_IMAGE_PATH_LENGTH + 1));
            button_event = bin.GetStringData((activity_msg.MAX_BUTTON_EVENT_LENGTH + 1));
            button_text = bin.GetStringData((activity_msg.MAX_BUTTON_TEXT_LENGTH + 1));
        }
    }
}
