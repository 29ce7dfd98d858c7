/*
 * Keeps one int per Name in a static array that is filled from PlayerPrefs on first use of the
 * class, with 0 for missing keys. Each SetData writes through to PlayerPrefs under "config" plus
 * the enum index.
 */
using UnityEngine;

namespace GameSetting
{
    public static class Config
    {
        public enum Name
        {
            GameMode,
            BgmState,
            VoiceState,
            SeState,
            /// <summary>
            /// Max only sizes the array; it is not a stored setting.
            /// </summary>
            Max,
        }

        public static void SetData(Name name, int value)
        {
            datas[(int)name] = value;
            PlayerPrefs.SetInt(GetSaveName(name), datas[(int)name]);
        }

        public static int GetData(Name name)
        {
            return datas[(int)name];
        }

        static Config()
        {
            datas = new int[(int)Name.Max];
            for (int i = 0; i < (int)Name.Max; i++)
            {
                datas[i] = PlayerPrefs.GetInt(GetSaveName(i), 0);
            }
        }

        private static string GetSaveName(Name name)
        {
            return GetSaveName((int)name);
        }

        private static string GetSaveName(int index)
        {
            return "config" + index.ToString();
        }

        private static int[] datas = null;
    }
}
