/*
 * Shows, in a list box filling the form, one line for each GIS information object that the facade
 * returns for the output kind in Kind and the single id in KindId. The query runs when the form
 * loads, so both properties must be set before the form is shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Interfaces;

namespace Cylerio.ASE.Manager.UI
{
    /// <summary>Lists the stored locations (GIS information) of one recipient.</summary>
    public class GisInformationInfoControl : Form
    {
        private readonly IFacade _facade;
        private readonly ListBox _listBox = new ListBox { Dock = DockStyle.Fill };

        public GisInformationInfoControl(IFacade facade)
        {
            _facade = facade;
            Text = "Locations";
            Controls.Add(_listBox);
            StartPosition = FormStartPosition.CenterParent;
        }

        public OutputType Kind { get; set; }

        public int KindId { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // A null result from the facade counts as an empty list, so the box stays empty
            // instead of the loop throwing.
            foreach (var location in _facade.GetGisInformationObjectListByKind(Kind, new List<int> { KindId }) ?? new List<DataModel.DataObject.GisInformationObject>())
            {
                // The invariant culture keeps a decimal point, so name Home at 52.1, 4.3 with
                // radius 50 reads "Home: 52.1, 4.3 (50)".
                _listBox.Items.Add(string.Format(CultureInfo.InvariantCulture, "{0}: {1}, {2} ({3})", location.Name, location.Latitude, location.Longitude, location.Radius));
            }
        }
    }
}
