/*
 * A menu item that can take Windows Forms data bindings, such as binding Enabled or Checked to a
 * data source property, by implementing IBindableComponent, which ToolStripMenuItem lacks. The
 * binding context and the bindings collection are each created lazily on first access.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Cylerio.ASE.Manager.UI
{
    [ToolboxBitmap(typeof(ToolStripMenuItem))]
    public class BindableToolStripMenuItem : ToolStripMenuItem, IBindableComponent
    {
        #region IBindableComponent Members

        #region BindingContext

        private BindingContext bindingContext;

        [Browsable(false)]
        public BindingContext BindingContext
        {
            get
            {
                // A context assigned from outside, such as the parent form's, replaces the lazily
                // created default.
                return bindingContext ?? (bindingContext = new BindingContext());
            }

            set
            {
                bindingContext = value;
            }
        }

        #endregion

        #region DataBindings

        private ControlBindingsCollection dataBindings;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ControlBindingsCollection DataBindings
        {
            get
            {
                return dataBindings ?? (dataBindings = new ControlBindingsCollection(this));
            }
        }

        #endregion

        #endregion
    }
}
