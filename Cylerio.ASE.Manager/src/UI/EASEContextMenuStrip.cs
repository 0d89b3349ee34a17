/*
 * A context menu with a single item whose caption follows ActionType; clicking it raises
 * ActionTypeEvent carrying the current action type. The item is built in the constructor but only
 * added to the menu when Initialize is called, and the menu refuses to open while the type is
 * Unknown. ContextMenuActionTypeEventArgs carries the value to subscribers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Cylerio.ASE.Manager.UI
{
    [ToolboxBitmap(typeof(ContextMenuStrip))]
    public partial class EASEContextMenuStrip : ContextMenuStrip
    {
        private readonly ToolStripMenuItem toolStripItem;
        /// <summary>
        /// The menu stays closed while this is Unknown.
        /// </summary>
        private ContextMenuActionType actionType;

        public event EventHandler<ContextMenuActionTypeEventArgs> ActionTypeEvent;

        public ContextMenuActionType ActionType
        {
            get => actionType;
            set
            {
                // The caption is rewritten only when the value actually changes.
                if (actionType != value)
                {
                    actionType = value;
                    AssignToolbarButtonProperties();
                }
            }
        }

        public EASEContextMenuStrip()
        {
            InitializeComponent();
            // The caption reads "Add Site" until ActionType is set, and the click handler is wired
            // here once.
            toolStripItem = new ToolStripMenuItem("Add Site", null, HandleActionTypeEvent);
        }

        private void AssignToolbarButtonProperties()
        {
            if (toolStripItem != null)
            {
                switch (actionType)
                {
                    case ContextMenuActionType.AddGroup:
                        toolStripItem.Text = "Add Group";
                        break;
                    case ContextMenuActionType.AddSite:
                        toolStripItem.Text = "Add Site";
                        break;
                    case ContextMenuActionType.AddSmsAccount:
                        toolStripItem.Text = "Add Sms Account";
                        break;
                    case ContextMenuActionType.AddSmtpServer:
                        toolStripItem.Text = "Add Smtp Server";
                        break;
                    case ContextMenuActionType.AddSmartphoneApp:
                        toolStripItem.Text = "Add Smartphone App";
                        break;
                    case ContextMenuActionType.AddSocialMediaApp:
                        toolStripItem.Text = "Add Social Media App";
                        break;
                    case ContextMenuActionType.AddDomainEmailSettings:
                        toolStripItem.Text = "Add Domain Email Settings";
                        break;
                    case ContextMenuActionType.Delete:
                        toolStripItem.Text = "Delete";
                        break;
                    default:
                        // Unknown and any unlisted value leave the previous caption unchanged.
                        return;
                }
            }
        }

        /// <summary>
        /// Until this runs the menu holds no items.
        /// </summary>
        public void Initialize()
        {
            Items.Add(toolStripItem);
        }

        /// <summary>
        /// Cancelling here keeps the menu closed where no add or delete action has been set.
        /// </summary>
        protected override void OnOpening(System.ComponentModel.CancelEventArgs e)
        {
            if (actionType == ContextMenuActionType.Unknown)
            {
                e.Cancel = true;
            }

            base.OnOpening(e);
        }

        /// <summary>
        /// Reports the action type current at click time.
        /// </summary>
        private void HandleActionTypeEvent(object sender, EventArgs e)
        {
            ActionTypeEvent?.Invoke(this, new ContextMenuActionTypeEventArgs(actionType));
        }
    }

    /// <summary>
    /// Immutable carrier of the action type for ActionTypeEvent subscribers.
    /// </summary>
    public class ContextMenuActionTypeEventArgs : EventArgs
    {
        private readonly ContextMenuActionType _actionType;

        public ContextMenuActionTypeEventArgs(ContextMenuActionType actionType)
        {
            _actionType = actionType;
        }

        public ContextMenuActionType ActionType
        {
            get { return _actionType; }
        }
    }
}
