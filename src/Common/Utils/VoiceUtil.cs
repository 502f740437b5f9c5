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
        /// The paths are relative to the working directory, not to the executable's folder. Each
        /// player is created once, on first use of this class.
        /// </summary>
        private static readonly SoundPlayer PlayerSuccess = new SoundPlayer("./Voice/success.wav");
        private static readonly SoundPlayer PlayerFailed = new SoundPlayer("./Voice/failed.wav");
        private static readonly SoundPlayer PlayerTongHang = new SoundPlayer("./Voice/tonghang.wav");
        private static readonly SoundPlayer PlayerLock = new SoundPlayer("./Voice/lock.wav");
        private static readonly SoundPlayer PlayerUnbind = new SoundPlayer("./Voice/unbind.wav");
        private static readonly SoundPlayer PlayerCopy = new SoundPlayer("./Voice/copy.wav");

        
        /// <summary>
        /// Each public method below plays one fixed file through this helper.
        /// </summary>
        private static void PlanVoice(SoundPlayer sound)
        {
            try
            {
                // Playback is passed to the UI thread through the shared helper. Exceptions that
                // reach this call are logged and not rethrown.
                TorviTroCommon.Common.Common.Execute.OnUiThread(sound.Play, false);
            }
            catch(Exception e)
            {
                Logger.LogError("PlanVoice", "Catch an exception:" + e.Message);
            }
        }

        public static void PlayReceiveSuccessVoice()
        {
            PlanVoice(PlayerSuccess);
        }

        public static void PlayReceiveErrorVoice()
        {
            PlanVoice(PlayerFailed);
        }

        public static void PlayLockErrorVoice()
        {
            PlanVoice(PlayerLock);
        }

        public static void PlayTongHangErrorVoice()
        {
            PlanVoice(PlayerTongHang);
        }
        
        public static void PlayCopyBarcodeErrorVoice()
        {
            PlanVoice(PlayerCopy);
        }
        public static void PlayUnbindErrorVoice()
        {
            PlanVoice(PlayerUnbind);
        }
    }
}
