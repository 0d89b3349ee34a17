using System;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.EventArgsCollection;

namespace Cylerio.ASE.Manager.UI.InfoControl
{
    /// <summary>A control of the right pane whose edit the main form ends when it replaces it.</summary>
    public interface IEditable
    {
        void StopEdit();
    }

    /// <summary>The group control as its overview controls and the main form use it.</summary>
    public interface IGroupInfoControl
    {
        IGroup CurrentGroup { get; }

        event EventHandler<ItemEventArgs<int>> ReLoadCurrentGroup;

        void SetGroup(IGroup group);

        void RefreshAll();

        bool IsActive(int tabIndex);
    }

    /// <summary>Whether a smartphone overview shows a group's smartphones or a smartphone app's.</summary>
    public enum SmartphoneOverviewType
    {
        Group,
        SmartphoneApp
    }
}
