/*
 * Gives derived list views a common base over a WinForms ListView in virtual mode, bound to one
 * address book tree node at a time. SetMembers and FreeMembers set that node, and UpdateSize turns
 * its member count into the virtual list size. The derived RetrieveVirtualItem then supplies the
 * rows. The base also counts nested BeginUpdate and EndUpdate calls, builds columns from the saved
 * or default layout, and offers selection and focus helpers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SsAddin.Logic.Addrbook;

namespace SsAddin {
    /// <summary>
    /// りストビューラッパークラス
    /// </summary>
    /// <remarks>
    /// このクラスの特徴：
    /// ・仮想モードのリストビュー
    /// ・UpdateSize();でListViewのサイズを最新にする。
    /// </remarks>
    public abstract partial class ListViewWrapper {
        protected ListView ListView;                          // ラップするリストビュー
        protected BizLogic Logic;
        public TreeNode Node { get; protected set; }
        
        /// <summary>
        /// Nesting depth of BeginUpdate calls; IsUpdating reports true while any of them is still
        /// open.
        /// </summary>
        private int UpdatingCount;
        protected int MaxCacheCount;

        internal abstract void OnItemDrag(AbMembersNode node, object item);
        internal abstract void ClearItems();
        protected abstract ListViewItem GetItem(int index);
        internal abstract void ClearSelectedItems();
        internal abstract void SelectAll();
        internal abstract void OnColumnClick(object sender, ColumnClickEventArgs e);
        internal abstract void RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e);
        internal abstract void EnsureVisible(int index);
        internal abstract void ReSort();

        /// <summary>
        /// max_cache is kept for derived classes as MaxCacheCount. Node starts null, so UpdateSize
        /// gives an empty list until SetMembers runs.
        /// </summary>
        public ListViewWrapper(BizLogic logic, ListView view, int max_cache) {
            Logic = logic;
            MaxCacheCount                                   = max_cache;
            ListView                                        = view;
            Node                                            = null;
        }

        internal bool IsVirtualMode() {
            return ListView.VirtualMode;
        }

        internal void SetVisible(bool visible) {
            ListView.Visible = visible;
        }

        internal void Invalidate()
        {
            ListView.Invalidate();
        }

        public void BeginUpdate() {
            UpdatingCount++;
            ListView.BeginUpdate();
        }

        public void EndUpdate() {
            ListView.EndUpdate();
            UpdatingCount--;
            // Clamped so that an extra EndUpdate cannot drive the count below zero and skew later
            // IsUpdating results.
            if (UpdatingCount < 0) {
                UpdatingCount = 0;
            }
        }

        public bool IsUpdating() {
            return 0 < UpdatingCount;
        }

        internal virtual void UpdateSize() {            // 仮想モードのリストビューのサイズを最新化する
            // メンバー数が0またはNodeがnullのとき、0を設定
            int memberCount = 0;

            if (Node != null) {
                // A node that is not an AbMembersNode also leaves the size at 0.
                AbMembersNode members = Node as AbMembersNode;
                if (members != null) {
                    memberCount = members.TotalMemberCount;
                }
            }
            ListView.VirtualListSize = memberCount;
        }

        internal virtual ListViewItem Item(int index) {
            // 仮想モードのListView内の要素は、指定のindex番のアイテム
            if (ListView != null
                && 0 <= index && index < ListView.VirtualListSize) {
                // In virtual mode, reading Items makes the ListView raise RetrieveVirtualItem for
                // that index. The bounds check keeps indices outside 0 to VirtualListSize - 1 from
                // reaching it.
                return ListView.Items[index];
            }

            return null;
        }

        internal virtual void SetListViewColumns() {      // カラムをメンバー設定通りにする
            ListView.View = View.Details;
            ListView.Columns.Clear();

            List<SsAddin.Settings.ColumnLayout> columns = null;
            // The saved layout is used only when the option exists and has at least one column.
            // Otherwise the built-in default columns apply.
            if (Logic.localSettings.Data.AddrbookOption != null
                && 0 < Logic.localSettings.Data.AddrbookOption.AddrbookColumns.Count) {
                columns = Logic.localSettings.Data.AddrbookOption.AddrbookColumns;
            } else {
                columns = BizLogic.AddrbookColumnsOriginal;
            }

            foreach (var column in columns) {
                // Disabled columns are skipped, so column positions follow the enabled entries
                // only. Titles go through the add-in's tr translation.
                if (column.Enabled)
                    ListView.Columns.Add(((SsOutlook.AddinLogic)Logic).tr(column.BaseTitle));
            }
        }

        internal virtual void RegistListViewColumns() {
            Logic.ListViewKeeper.Regist(ListView);
        }

        internal virtual void ResetSortIcon() {}

        internal void OnResize(object sender, EventArgs e) {}

        internal void OnCulumnWidthChanged(object sender, ColumnWidthChangedEventArgs e) {
        }

        internal int listViewTopIndex() {
            // Returns the first entry of the selected indices, or -1 when nothing is selected.
            int index = -1;
            ListView.SelectedIndexCollection selecteds = ListView.SelectedIndices;
            if ( selecteds != null && 0 < selecteds.Count) {
                index = selecteds[0];
            }

            return index;
        }

        internal int listViewLastIndex() {
            // Returns the last entry of the selected indices, or -1 when nothing is selected.
            int index = -1;
            ListView.SelectedIndexCollection selecteds = ListView.SelectedIndices;
            if (selecteds != null && 0 < selecteds.Count) {
                index = selecteds[selecteds.Count -1];
            }

            return index;
        }

        internal ListView.SelectedIndexCollection SelectedIndices() {
            return ListView.SelectedIndices;
        }

        internal void Select() {
            ListView.Select();
        }

        internal void Focus() {
            ListView.Focus();
        }

        internal virtual void SetMembers(TreeNode node) {
            // The base only records the node; the virtual list size follows it only when
            // UpdateSize runs.
            Node = node;
        }

        internal virtual void FreeMembers()  {
            Node = null;
        }

        internal virtual void OnCacheVierualItems(object sender, CacheVirtualItemsEventArgs e) {
        }

        internal void SetSelectedIndicies(int index) {
            // Clearing first leaves the given index as the only selected row.
            ListView.SelectedIndices.Clear();
            ListView.SelectedIndices.Add(index);
        }
    }
}
