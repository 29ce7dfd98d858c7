/*
 * Parses the tab-separated news string that Native.News passes in and hands its lines out one at a
 * time. UpdateNews ignores a string equal to the last one; otherwise it reparses and raises
 * _newsUpdateEvent, which Competition listens to.
 */
using System;
using System.Collections.Generic;
public static class NewsData {
    public static event Action _newsUpdateEvent;
    
    private static string message = null;
    private static List<string> newsText;
    private static int newsMax;
    private static int newsSelectNum = -1;
    public static int loginNum{private set; get;}
    public static string conventionName{private set; get;}

    public static void UpdateNews(string s) {

        if (s != message){
            message = s;    //同じであれば通知しない。
            // For example, "12\t-\ta\tb\tX\tY" gives loginNum 12, an empty conventionName, and the
            // news lines X and Y. Field 0 must parse as an int, and field 1 must exist.
            string[] fields = message.Split(new char[]{'\t'});
            
            loginNum = int.Parse(fields[0]);

            if (fields[1] != "-") {
                conventionName = fields[1];
            } else {
                conventionName = string.Empty;
            }

            newsText = new List<string>();
            for (int i = 4; i < fields.Length; i++) {// 0=login-num 1=convention 2,3=KISHINPU
                newsText.Add(fields[i]);
            }
            newsMax = newsText.Count;

            if(_newsUpdateEvent != null){
                _newsUpdateEvent();
            }
        }
        
        
    }

    public static string GetNextNews() {
        if (newsMax == 0){
            return string.Empty;
        }
        newsSelectNum++;
        if (newsSelectNum >= newsMax) { //MAXを超えた場合
            newsSelectNum = 0;
        }
        return newsText[newsSelectNum];
    }
}
