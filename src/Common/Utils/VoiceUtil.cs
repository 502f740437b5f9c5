/*
 * Plays short wav prompts for scan outcomes. Each public method passes one preloaded player to a
 * shared routine that starts playback on the UI thread and logs failures.
 */
using System;
using System.Media;
using TorviTroCommon.Common;
using TorviTroCommon.Common.Log;

namespace TorviTro.Scan.Common.Utils
{
    /// <summary>
    /// 语音播报工具栏
    /// </summary>
    public class VoiceUtil
    {

        /// <summary>
        /// Paths are relative to the current working directory, which is not necessarily the
        /// executable's folder. SoundPlayer reads the file on first play, not at construction.
        /// </summary>
        private static readonly SoundPlayer PlayerSuccess = new SoundPlayer("./Voice/success.wav");
        private static readonly SoundPlayer PlayerFailed = new SoundPlayer("./Voice/failed.wav");
        private static readonly SoundPlayer PlayerTongHang = new SoundPlayer("./Voice/tonghang.wav");
        private static readonly SoundPlayer PlayerLock = new SoundPlayer("./Voice/lock.wav");
        private static readonly SoundPlayer PlayerUnbind = new SoundPlayer("./Voice/unbind.wav");
        private static readonly SoundPlayer PlayerCopy = new SoundPlayer("./Voice/copy.wav");

        
        private static void PlayVoice(SoundPlayer sound)
        {
            try
            {
                // Play returns without waiting for the sound to finish, so callers are not blocked
                // for the length of the prompt.
                TorviTroCommon.Common.Common.Execute.OnUiThread(sound.Play, false);
            }
            catch(Exception e)
            {
                // Errors raised by the call, such as a missing or unreadable wav, are logged and
                // the sound is skipped.
                Logger.LogError("PlayVoice", "Catch an exception:" + e.Message);
            }
        }

        public static void PlayReceiveSuccessVoice()
        {
            PlayVoice(PlayerSuccess);
        }

        public static void PlayReceiveErrorVoice()
        {
            PlayVoice(PlayerFailed);
        }

        public static void PlayLockErrorVoice()
        {
            PlayVoice(PlayerLock);
        }

        public static void PlayTongHangErrorVoice()
        {
            PlayVoice(PlayerTongHang);
        }
        
        public static void PlayCopyBarcodeErrorVoice()
        {
            PlayVoice(PlayerCopy);
        }
        public static void PlayUnbindErrorVoice()
        {
            PlayVoice(PlayerUnbind);
        }
    }
}
