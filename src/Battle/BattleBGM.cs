using Assets;

namespace Battle
{
    /// <summary>
    /// バトルBGM。自分のHPがしきい値以下になるとピンチBGMに切り替え、回復して上回ると通常BGMに戻す。
    /// </summary>
    public static class BattleBGM
    {
        // BGM_19 is the lesson battle's BGM (SoloLessonPage) and, like BGM_07, is in the built-in
        // Title sheet, the only one there before the first download (tutorial battle).
        private const string NormalBGM = CRISoundPlayer.BGM_19;
        private const string PinchBGM = CRISoundPlayer.BGM_07;

        // The game defines no pinch threshold; 2000 is a little under 30% of the usual 7000 HP.
        private const int PinchHP = 2000;

        /// <summary>
        /// ストーリーバトルでは Utage の BattleBgm コマンドで指定された曲を使う
        /// </summary>
        public static void PlayNormalBGM()
        {
            var advBgm = SingletonMonoBehaviour<UserDataRepository>.Instance.AdvPlayingBgm;
            SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayBgm(string.IsNullOrEmpty(advBgm) ? NormalBGM : advBgm, true);
        }

        public static void BGMChangeByHP(int before, int after)
        {
            if (before > PinchHP && after <= PinchHP)
            {
                SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlayBgm(PinchBGM, true);
            }
            else if (before <= PinchHP && after > PinchHP)
            {
                PlayNormalBGM();
            }
        }
    }
}
