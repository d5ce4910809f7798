/*
 * Shows this user control as a progress indicator by making it the child of a Popup, created on
 * the first ShowProgress and reused afterwards. HideProgress closes that popup and leaves it in
 * place for the next ShowProgress.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace WinDou.userControl {
    public partial class UCProgress: UserControl {
        Popup myPopup;
        internal System.Windows.Controls.Primitives.Popup PopupControl {
            get {
                return this.myPopup;
            }
            private set {
                this.myPopup = value;
            }
        }
        public UCProgress() {
            InitializeComponent();
        }
        public void ShowProgress() {
            // The bar is reset to 0 and set to 1 only once the popup is in place.
            progressBar1.Value = 0;
            if(this.PopupControl == null) { //初始化Popup
                this.PopupControl = new Popup();
                this.PopupControl.Child = this; //将自己这个UserControl当作Popup的子元素，当Popup打开时，这个UserControl就显示出来了。
            }
            // Always true at this point, since a missing popup was just created above.
            if(this.PopupControl != null) {
                progressBar1.Value = 1;
                this.PopupControl.IsOpen = true;
                // Places the popup 20 down and 5 across from its default position each time it
                // opens.
                this.PopupControl.VerticalOffset = 20;
                this.PopupControl.HorizontalOffset = 5;
            }
        }

        /// <summary>
        /// 关掉Popup从而隐藏进度条
        /// </summary>
        public void HideProgress() {
            // Before the first ShowProgress there is no popup to close.
            if(this.PopupControl != null) {
                this.PopupControl.IsOpen = false;
            }
        }
    }
}
