using System.Windows.Forms;

namespace SsAddin.Logic.Addrbook {
    /// <summary> メンバーを持つアドレス帳ツリーノード </summary>
    public class AbMembersNode : TreeNode {
        public int TotalMemberCount {       // メンバー数
            get; set;
        }
    }

    /// <summary> アドレス帳ツリーノードのメンバーのプロパティ </summary>
    public class AbTreeNodeProperty {
    }
}
