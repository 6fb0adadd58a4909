/*
 * Pairs an address book entry with the position and length of its recipient name in the recipient
 * text field. Neither constructor sets TextLength, so it stays 0 until assigned.
 */
using SsAddin.Logic.Addrbook;

namespace SsAddin {
    public partial class ItemRecipient {
        public ItemRecipient() {
            Property        = null;
            TextPosition    = 0;
        }

        public ItemRecipient(AbTreeNodeProperty prop) {
            Property        = prop;
            TextPosition    = 0;
        }

        public AbTreeNodeProperty Property {
            get; set;
        }

        public int TextPosition {         // 受信者メール/テキスト欄での受信者名のPos
            get; set;
        }

        public int TextLength {           // 受信者メール/テキスト欄での受信者名のLen
            get; set;
        }
    }
}
