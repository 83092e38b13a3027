/*
 * Sets isNewDay when today's date, with each day starting at 4 a.m., is later than the date saved
 * by the previous call; the current date is saved on every call.
 */
using HutongGames.PlayMaker;
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("Revolve")]
    [Tooltip("呼び出された時、日付が変わっていたら(朝4時スタート)1/変わってなければ0")]
    public class LastLoginCheck : FsmStateAction {

        const string home_last_login = "home_last_login";

        [RequiredField]
        public FsmBool isNewDay;

        public override void OnEnter()
        {
            var now = LastLoginCheck.NowShiftedBackFourHours();
            // Packed as year*10000+month*100+day so that a later date always gives a larger
            // integer.
            int intnow = now.Year * 10000 + now.Month * 100 + now.Day;
            int lastlogin = PlayerPrefs.GetInt(home_last_login, 19010101);
            PlayerPrefs.SetInt(home_last_login, intnow);
            isNewDay.Value = ((intnow - lastlogin) > 0);
            Finish();
        }

        static DateTime NowShiftedBackFourHours()
        {
            return DateTime.Now.AddHours(-4d);
        }

    }
}
