using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DORDETEC.Common;
using Xunit;

namespace DORDETEC.Common.Tests
{
    /// <summary>
    /// Runs the real MessageBox under Mono's WinForms (Xvfb): a timer started before the call finds
    /// the open dialog, notes its caption, text, icon and buttons, and presses one button.
    /// </summary>
    public class DialogTests
    {
        private static string seen;

        private static DialogResult Answer(string button, Func<DialogResult> show)
        {
            seen = null;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.OfType<Form>().FirstOrDefault();
                if (box == null)
                    return;
                timer.Stop();
                // Mono's MessageBox draws its text itself and keeps it and its icon in fields.
                Func<string, object> field = name => box.GetType()
                    .GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                Button[] buttons = box.Controls.OfType<Button>().ToArray();
                seen = box.Text + "|" + field("msgbox_text") + "|" + field("alert_type") + "|"
                    + string.Join(",", buttons.Select(b => b.Text));
                buttons.First(b => b.Text == button).PerformClick();
            };
            timer.Start();
            DialogResult result = show();
            timer.Dispose();
            return result;
        }

        [Fact]
        public void ErrorAndSuccessDialogsShowTheirMessage()
        {
            Answer("OK", () => { SJTools.ShowErrorDialog("串口打开失败"); return DialogResult.None; });
            Assert.Equal("提示信息|串口打开失败|Error|OK", seen);
            Answer("OK", () => { SJTools.ShowSucceessDialog("保存成功"); return DialogResult.None; });
            Assert.Equal("提示信息|保存成功|Information|OK", seen);
        }

        [Fact]
        public void SelectDialogReturnsTheButtonPressed()
        {
            Assert.Equal(DialogResult.OK, Answer("OK", () => SJTools.ShowSelectDialog("是否删除？")));
            Assert.Equal("提示信息|是否删除？|Question|OK,Cancel", seen);
            Assert.Equal(DialogResult.Cancel, Answer("Cancel", () => SJTools.ShowSelectDialog("是否删除？")));
        }
    }
}
