using System;
using System.Threading;
using System.Windows.Forms;
using Cylerio.ASE.DataModel.Interfaces;

namespace Cylerio.ASE.Manager.UI.PickForms
{
    /// <summary>
    /// A dialog to pick items from a list: DoSomeWork fills the list on the thread pool once the
    /// form loads, and OK hands the selected items to ButtonOk_Click.
    /// </summary>
    public class PickForm : Form
    {
        protected readonly IFacade _facade;
        protected Button buttonOK;
        protected Button buttonCancel;
        protected ListBox listBoxPickItems;

        public PickForm(IFacade facade)
        {
            _facade = facade;
            listBoxPickItems = new ListBox { Dock = DockStyle.Fill, SelectionMode = SelectionMode.MultiExtended };
            buttonOK = new Button { Text = "OK", Dock = DockStyle.Bottom };
            buttonCancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };
            buttonOK.Click += (sender, e) => ButtonOk_Click(sender, e);
            Controls.Add(listBoxPickItems);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            CancelButton = buttonCancel;
            StartPosition = FormStartPosition.CenterParent;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ThreadPool.QueueUserWorkItem(DoSomeWork);
        }

        protected virtual void DoSomeWork(object state)
        {
        }

        protected virtual void ButtonOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }
    }
}
