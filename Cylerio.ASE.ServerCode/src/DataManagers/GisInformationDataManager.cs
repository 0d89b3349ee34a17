/*
 * Forwards GIS information reads and writes to the GIS table adapter on the shared
 * DatabaseManager. Records are addressed by an output type together with an id within that type.
 */
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.EventArgs;
using Cylerio.ASE.DataModel.DataObject;
using System.Collections.Generic;

namespace Cylerio.ASE.ServerCode.DataManagers
{
    public class GisInformationDataManager
    {
        #region Private Vars

        private readonly DatabaseManager _dataBaseManager;

        #endregion

        #region Constructor

        public GisInformationDataManager(DatabaseManager dataBaseManager)
        {
            _dataBaseManager = dataBaseManager;
        }

        #endregion


        /// <summary>
        /// Sends the whole list for one kind and kind id to the adapter in a single call and
        /// returns the list the adapter gives back.
        /// </summary>
        public List<GisInformationObject> UpdateGisInformation(OutputType kind, int kindId, List<GisInformationObject> gisInformationObjects)
        {
            return _dataBaseManager.GisInformationTableAdapter.Update(kind, kindId, gisInformationObjects);
        }

        /// <summary>
        /// Reads the records for several ids of one kind in one call.
        /// </summary>
        public List<GisInformationObject> GetGisInformationObjectListByKind(OutputType kind, List<int> kindIds)
        {
            return _dataBaseManager.GisInformationTableAdapter.GetGisInformationObjectListByKind(kind, kindIds);
        }
    }
}
