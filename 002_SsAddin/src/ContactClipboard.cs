/*
 * Holds one shared clipboard of selected address book entries and announces each change to it.
 * Callers get the single ContactClipboard through Instance(), which creates it on first use. Clear
 * and Add change the selection and then raise OnChangedClipboard through NotifyChange and the
 * overridable OnChanged. The event arguments carry the clipboard itself.
 */
using System;
using System.Collections.Generic;

using SsAddin.Logic.Addrbook;

namespace SsAddin {
    public class ClipboardChangedEventArgs : EventArgs {
        public ContactClipboard Clipboard { get; private set; }

        public ClipboardChangedEventArgs(ContactClipboard clipboard) {
            Clipboard = clipboard;
        }
    }

    public delegate void ClipboardChangedHandler(object sender, ClipboardChangedEventArgs e);

    public partial class ContactClipboard {
        private static ContactClipboard instance = null;

        public List<AbTreeNodeProperty> SelectedItems {
            get; private set;
        }

        public bool IsCutting {
            get; set;
        }

        public AbMembersNode AbNode {        // グループノードがあるアドレス帳ノード
            get; set;
        }

        public event ClipboardChangedHandler OnChangedClipboard;

        private ContactClipboard() {
            SelectedItems                   = new List<AbTreeNodeProperty>();
            AbNode                          = null;
            IsCutting                       = false;
        }

        public static ContactClipboard Instance() {
            if (instance == null) {
                instance = new ContactClipboard();
            }

            return instance;
        }

        /// <summary>
        /// The next Instance() call then builds a fresh clipboard with an empty selection and no
        /// handlers. References already held to the old one keep working, but Instance() no longer
        /// returns it.
        /// </summary>
        public static void ResetInstance() {
            instance = null;
        }

        public void Clear() {
            SelectedItems.Clear();
            AbNode           = null;
            IsCutting        = false;
            
            // The event is raised even when the selection was already empty.
            NotifyChange();
        }

        public void Add(AbTreeNodeProperty prop) {
            // リストビュー（メンバー一覧）でのみ有効なので、isCutting等の変数は不要
            SelectedItems.Add(prop);

            NotifyChange();
        }

        internal void NotifyChange() {
            // Subclasses can override OnChanged to act before or instead of the event handlers.
            OnChanged(new ClipboardChangedEventArgs(this));
        }

        protected virtual void OnChanged(ClipboardChangedEventArgs e) {
            OnChangedClipboard?.Invoke(this, e);
        }
    }
}
