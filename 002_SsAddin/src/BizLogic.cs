/*
 * Holds what the add-in's parts share. This includes the default address-book columns, which the
 * tests expect a list view to fall back to when the settings list none. It also holds the local
 * settings, the list view keeper and the settings server address that AddinLogic.Start fills in.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using SsAddin.Settings;

namespace SsAddin {
    /// <summary>
    /// ビジネスロジック：設定と既定のメンバー一覧カラム
    /// </summary>
    public class BizLogic {
        /// <summary> 既定のメンバー一覧カラム（英語の元タイトル） </summary>
        public static List<ColumnLayout> AddrbookColumnsOriginal = new List<ColumnLayout> {
            new ColumnLayout(true, "Name",           null),
            new ColumnLayout(true, "E-mail address", null),
            new ColumnLayout(true, "Company",        null),
            new ColumnLayout(true, "Department",     null),
        };

        public LocalSettings  localSettings;
        public ListViewKeeper ListViewKeeper;
        public string         SettingsServerUrl;     // 設定サーバー上のマスターコピーのURL
    }

    /// <summary> 登録されたリストビューを一度ずつ保持する </summary>
    public class ListViewKeeper {
        private List<ListView> Views = new List<ListView>();

        public void Regist(ListView view) {
            // Controls compare by reference, so each view instance is held once.
            if (!Views.Contains(view)) {
                Views.Add(view);
            }
        }
    }
}
