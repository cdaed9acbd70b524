/*
 * Unity component that records and plays voice clips through AndroidPlatform while keeping the
 * game's other audio paused. The recording and playing flags keep the two modes apart. They are
 * raised when a session starts and cleared by OnRecordFinished or OnPlayFinished, which also fire
 * the public delegates and restore the pause state captured in Start.
 */
using UnityEngine;

namespace ly
{
    public class YwVoice : MonoBehaviour {

        private bool recording = false;
        private bool playing = false;

        /// <summary>
        /// The value of AudioListener.pause, read once in Start and written back after each session
        /// ends or fails to start.
        /// </summary>
        private bool prevPauseState;

        public delegate void RecordFinished(string filename);
        public delegate void PlayFinished(string filename);

        public RecordFinished recordFinished;
        public PlayFinished playFinished;

        public bool Playing { get { return playing; } }
        public bool Recording { get { return recording; } }

        /// <summary>
        /// 开始录音
        /// </summary>
        public void StartRecording()
        {
            Debug.Log("YwVoice->StartRecording");

            if (recording)
                return;

            // Recording takes priority, so any playback is stopped first.
            if (playing)
            {
                StopPlay();
            }
            AudioListener.pause = true;
            recording = true;

            // If the platform refuses to start, the pause state and flag are rolled back at once
            // rather than waiting for OnRecordFinished.
            if (!StartRecord())
            {
                AudioListener.pause = prevPauseState;
                recording = false;
            }
        }

        /// <summary>
        /// 停止录音
        /// </summary>
        public void StopRecording()
        {
            Debug.Log("YwVoice->StopRecording");

            if (!recording)
                return;

            // Only asks the platform to stop; the recording flag stays set until OnRecordFinished
            // runs.
            StopRecord();
        }

        /// <summary>
        /// 播放文件
        /// </summary>
        public void PlayRecording(string filename)
        {
            Debug.Log("YwVoice->PlayRecording: " + filename);

            // A playback request is ignored during a recording, and a second request is ignored
            // while one is already playing.
            if (recording)
                return;

            if (!playing)
            {
                AudioListener.pause = true;

                StartPlay(filename);

                playing = true;
            }
        }



        private void Start()
        {
            prevPauseState = AudioListener.pause;
        }

        public void OnRecordFinished(string filename)
        {
            Debug.Log("YwVoice->OnRecordFinished");

            // The delegate runs before the flag is cleared, so handlers still see Recording as
            // true.
            if (recordFinished != null)
                recordFinished(filename);

            AudioListener.pause = prevPauseState;

            recording = false;
        }

        public void OnPlayFinished(string filename)
        {
            Debug.Log("YwVoice->OnPlayFinished");

            if (playFinished != null)
                playFinished(filename);

            // Follows the same order as OnRecordFinished: delegate first, then the pause restore,
            // then the flag.
            AudioListener.pause = prevPauseState;

            playing = false;
        }

        #region android api

        /// <summary>
        /// 开始录音
        /// </summary>
        public static bool StartRecord()
        {
            return AndroidPlatform.StartRecord();
        }

        /// <summary>
        /// 结束录音
        /// </summary>
        public static bool StopRecord()
        {
            return AndroidPlatform.StopRecord();
        }

        /// <summary>
        /// 播放
        /// </summary>
        public static bool StartPlay(string filename)
        {
            Debug.Log("YwVoice->StartPlay: " + filename);

            return AndroidPlatform.StartPlay(filename);
        }

        /// <summary>
        /// 保存的文件名
        /// </summary>
        public static string NameOfTheRecordedVoice()
        {
            return AndroidPlatform.NameOfTheRecordedVoice();
        }

        public static bool StopPlay()
        {
            return AndroidPlatform.StopPlay();
        }



        /// <summary>
        /// 录制的时长
        /// </summary>
        public static double RecordedTimeInterval()
        {
            return AndroidPlatform.RecordedTimeInterval();
        }
        #endregion
    }
}
