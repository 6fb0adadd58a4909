/*
 * Walks an address book tree to step through members one at a time. It starts just after a clicked
 * member of a start node, then goes through the members of its descendant nodes in depth-first
 * order. The path from the start node to the node being scanned is kept in ChildNodes, and the
 * member position within that node in NextIndex. Each GetNextIndex call advances the position,
 * moving to a first child, a next sibling or an ancestor's next sibling when a node runs out.
 * SetRotateIndex restarts the walk at member 0 of the start node, and later calls stop before the
 * clicked member is reached again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SsAddin.Logic.Addrbook;

namespace SsAddin {
    internal class FindingNodeChangeEventArgs : EventArgs {
        public TreeNode StartNode { get; set; }
        public TreeNode CurrentNode { get; set; }

        public FindingNodeChangeEventArgs(TreeNode start, TreeNode current) {
            StartNode   = start;
            CurrentNode = current;
        }
    }

    internal delegate void FindingNodeChangeEventHandler(object sender, FindingNodeChangeEventArgs e);

    internal class FinderIndexManager {
        /// <summary>
        /// Path below StartNode: the first entry is a child of StartNode, each later entry is a
        /// child of the one before it, and the last entry is the node being scanned. It is null
        /// while StartNode itself is scanned.
        /// </summary>
        private List<TreeNode> ChildNodes;          // クリック位置からのツリーを保持
        private int StartIndex;                     // 開始index
        /// <summary>
        /// Member index last handed out in the current node. It is set to -1 after moving to a new
        /// node, so the next increment yields member 0.
        /// </summary>
        private int NextIndex;                      // 次に読み込むindex
        /// <summary>
        /// True until the walk first leaves StartNode. SetRotateIndex does not reset it, so the
        /// stop test in GetNextIndex can tell that a rotated walk is back at StartNode.
        /// </summary>
        private bool IsInFirstLebel;

        public event FindingNodeChangeEventHandler FindingNodeChange;   // 現在のツリーノード変更イベント

        public TreeNode StartNode { get; private set; }
        public bool IsRotated { get; set; }

        /// <summary>
        /// startMemberIndex is the clicked member, so the first GetNextIndex call returns the
        /// member after it.
        /// </summary>
        public FinderIndexManager(TreeNode startNode, int startMemberIndex) {
            StartNode           = startNode;
            StartIndex          = startMemberIndex;
            NextIndex           = startMemberIndex;
            ChildNodes          = null;
            IsInFirstLebel      = true;
            IsRotated           = false;
        }

        /// <summary> 現在のツリーノード取得 </summary>
        private TreeNode CurrentAddrbookNode(ref int childIndex) {
            // Returns the last path entry and puts its position in childIndex. While the path is
            // empty it returns StartNode with childIndex -1.
            childIndex  = -1;

            if (ChildNodes == null || ChildNodes.Count == 0) {
                return StartNode;
            }

            var lastIndex = ChildNodes.Count - 1;
            if (0 <= lastIndex) {
                childIndex = lastIndex;

                return ChildNodes[lastIndex];
            }

            return null;
        }

        /// <summary> 現在のツリーノードの親ノード取得 </summary>
        private TreeNode CurrentParentAddrbookNode() {
            // Returns the entry before the last one, StartNode when the path holds a single entry,
            // or null while the path is empty.
            if (ChildNodes == null || ChildNodes.Count == 0) {
                return null;
            }

            var node = ChildNodes.Count - 2;
            if (0 <= node) {
                return ChildNodes[node];
            }

            return StartNode;
        }

        /// <summary> 次のツリーノード＆メンバーインデックスを取得する </summary>
        internal bool GetNextIndex(ref TreeNode nextNode, ref int memberIndex, ref bool isInFirstLebel) {
            int childIndex = -1;

            TreeNode currentNode  = CurrentAddrbookNode(ref childIndex);
            int currentChildIndex = currentNode.Index;

            if (currentNode == null) {
                return false;
            }

            AbMembersNode currentMebers = currentNode as AbMembersNode;
            if (currentMebers == null) {
                return false;
            }

            // Reports through the ref argument whether the walk had left StartNode before this
            // call; the recursive calls below update it after moving.
            isInFirstLebel = IsInFirstLebel;

            // Stop test for a rotated walk back at StartNode. With StartIndex 3, NextIndex values
            // -1, 0 and 1 yield members 0, 1 and 2. At NextIndex 2 the test 3 <= 3 ends the walk
            // before the clicked member.
            if (!IsInFirstLebel  && currentNode == StartNode && StartIndex <= NextIndex + 1)
            {
                // NextIndexが開始を超えていたらstartまで戻ってきた時
                return false;
            }

            ++NextIndex;
            
            // Covers a walk that never left StartNode: stepping onto StartIndex ends it, so the
            // clicked member itself is never returned.
            if (currentNode == StartNode && NextIndex == StartIndex) {
                // クリックしたノードの場合は、開始位置のインデックスまで検索したら終了
                return false;
            }

            // Example: with StartIndex 3 in a node of 5 members this returns member 4. On the next
            // call, NextIndex 5 falls through to the child search.
            if (0 <= NextIndex && NextIndex < currentMebers.TotalMemberCount) {
                // 新しいインデックスの方が現在のメンバ数より少ないとき、現在のノードの次のインデックスを返す
                nextNode    = currentMebers;
                memberIndex = NextIndex;

                return true;
            }

            // #### 現在のノードの最後まで終わった場合：
            ///    最初の子ノード以下を調べる ######################
            if (currentNode.Nodes != null && 0 < currentNode.Nodes.Count) {
                // 子の車先のノードがある場合は、その子ノードを探す
                var childNode = currentNode.Nodes[0];
                // The first descent creates the path. NextIndex -1 makes the recursive call start
                // the child at member 0.
                if (ChildNodes == null) {
                    ChildNodes = new List<TreeNode>();
                }
                ChildNodes.Add(childNode);
                NextIndex         = -1;
                isInFirstLebel = IsInFirstLebel = false;

                return GetNextIndex(ref nextNode, ref memberIndex, ref isInFirstLebel);
            } else {
                // A node without children is finished, and its path entry is removed. node keeps
                // the removed entry's position, so ChildNodes[node - 1] is its parent.
                int node = childIndex;

                while (0 <= node && ChildNodes != null && node < ChildNodes.Count) {
                    //この要素以下は、子どもがないので、削除
                    ChildNodes.RemoveAt(node);
                    if (ChildNodes.Count == 0) {
                        ChildNodes = null;
                    }
                }

            //######################################################

                TreeNode parentNode = null;
                ///  次のノードを調べる #################
                if (0 < node && ChildNodes != null) {
                    // Tries the next sibling under the same parent, using the finished node's own
                    // Index. If there is none, the climb below is tried.
                    parentNode = ChildNodes[node - 1];
                    if (parentNode != null && currentChildIndex < parentNode.Nodes.Count - 1) {  // index<node数
                        ++currentChildIndex;
                        currentNode = parentNode.Nodes[currentChildIndex];
                        ChildNodes.Add(currentNode);
                        NextIndex       = -1;
                        isInFirstLebel  = IsInFirstLebel = false;

                        return GetNextIndex(ref nextNode, ref memberIndex, ref isInFirstLebel);
                    }
                }
                /// #######################################

                /// 次の親ノードを調べる #####################
                while (0 < node && ChildNodes != null) {
                    //この要素以下の子ども含めて削除
                    for (; node < ChildNodes.Count; ChildNodes.RemoveAt(node)) {
                        if (ChildNodes.Count == 0) {
                            ChildNodes = null;
                        }
                    }
                    // Each pass drops the entries from node onward, steps up one level and tries
                    // the next sibling of that ancestor. The ancestor's parent is the entry before
                    // it, or StartNode at level 0. A sibling found this way replaces the ancestor
                    // in the path.
                    --node;
                    if (ChildNodes != null) {
                        currentNode = ChildNodes[node];
                        if (currentNode != null && currentNode != StartNode ) {
                            currentChildIndex = currentNode.Index;
                            // 親のひとつ上が存在しているか
                            parentNode = 0 < node ? ChildNodes[node - 1] : StartNode;
                            if (parentNode != null && currentChildIndex < parentNode.Nodes.Count - 1) {
                                ++currentChildIndex;
                                currentNode = parentNode.Nodes[currentChildIndex];
                                ChildNodes[node] = currentNode;
                                NextIndex      = -1;
                                isInFirstLebel = IsInFirstLebel = false;

                                return GetNextIndex(ref nextNode, ref memberIndex, ref isInFirstLebel);
                            } 
                        }
                    }
                }
                /// ##########################################

                if (currentNode != null && currentNode != StartNode) {
                    // Handles a finished node directly under StartNode, whose path was emptied
                    // above: its next sibling starts a new path.
                    parentNode = currentNode.Parent;
                    if (parentNode == StartNode) {
                        currentChildIndex = currentNode.Index;
                        if (currentChildIndex < parentNode.Nodes.Count - 1) { // Index < node数
                            ++currentChildIndex;
                            currentNode = parentNode.Nodes[currentChildIndex];
                            if (ChildNodes == null) {
                                ChildNodes = new List<TreeNode>();
                            }
                            ChildNodes.Add(currentNode);
                            NextIndex      = -1;
                            isInFirstLebel = IsInFirstLebel = false;

                            return GetNextIndex(ref nextNode, ref memberIndex, ref isInFirstLebel);
                        }
                    }
                }
            }

            // 次のノードはない
            return false;
        }

        /// <summary> ラウンドしたときのインデックス調整を行う </summary>
        internal bool SetRotateIndex() {
            // Clearing the path and setting NextIndex to -1 makes the next GetNextIndex call begin
            // at member 0 of StartNode.
            NextIndex     = -1;
            ChildNodes    = null;

            if (FindingNodeChange != null) {
                // Listeners are told the current node is StartNode again, with StartNode passed as
                // both start and current node.
                FindingNodeChange(this, new FindingNodeChangeEventArgs(StartNode, StartNode));
            }
            IsRotated = true;

            // True only when members come before the clicked one, since only those remain to be
            // visited after the restart.
            return 0 < StartIndex;
        }

        internal bool GetCurrentData(ref TreeNode node, ref int findIndex) {
            int childIndex = -1;
            // Reads the current position without advancing it. It returns false while NextIndex is
            // negative, as right after SetRotateIndex.
            node       = CurrentAddrbookNode(ref childIndex);
            findIndex  = NextIndex;

            if (node == null || findIndex < 0) {
                return false;
            }

            return true;
        }
    }
}
