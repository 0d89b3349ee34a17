/*
 * Filters output objects against a Gis area selection, then writes the chosen objects as
 * ActiveOutput rows for an alert. GetGisList matches items by their own coordinates and also by
 * linked GisInformationObject positions, joined through KindId. FillActiveOutputTable stores such
 * a list through the ActiveOutputDataManager in batches of BatchSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.CommonLibrary.Utilities;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.ServerCode.DataManagers;

namespace Cylerio.ASE.ServerCode.Redundancy
{
    public static class ActiveOutputHelper
    {
        /// <summary>
        /// Maximum number of rows passed to one CreateActiveOutputs call.
        /// </summary>
        private const int BatchSize = 100;

        public static List<T> GetGisList<T>(Gis gisItem, List<T> outputBaseObjectList, List<GisInformationObject> gisInformationObjects, bool includeNoGisDefaultConfigSetting)
            where T : OutputBaseObject
        {
            if (outputBaseObjectList == null) return null;
            // With no area to test, nothing is filtered and the same input list instance is
            // returned.
            if (gisItem == null || gisItem.AreaList.Count < 1) return outputBaseObjectList;
            // A single area that has no circle, point or polygon disables filtering for the whole
            // selection.
            if (gisItem.AreaList.Any(area => area.Circle == null && area.Point == null && area.Polygon == null)) return outputBaseObjectList;

            var retVal = new List<T>();
            var includeNoGis = includeNoGisDefaultConfigSetting;

            // A value set on the Gis item overrides the configuration default.
            if (gisItem.IncludeNoGis != null) includeNoGis = (bool)gisItem.IncludeNoGis;

            List<T> gisList;
            // Items without coordinates cannot be tested directly, so they are split off from the
            // items that have coordinates.
            if (includeNoGis)
            {
                gisList = new List<T>();
                var noGisList = new List<T>();
                foreach (var item in outputBaseObjectList)
                {
                    if (item.Latitude != null && item.Longitude != null) gisList.Add(item);
                    else noGisList.Add(item);
                }
                if (gisInformationObjects != null)
                {
                    // These are the ids of coordinate-less items that have a linked
                    // GisInformationObject; those items go on to area matching, and the rest are
                    // returned without any area test.
                    var gisIds =
                        (from item in gisInformationObjects
                         where noGisList.Any(x => x.Id == item.KindId)
                         select item).Select(item => item.KindId).ToList();
                    gisList.AddRange(noGisList.Where(item => gisIds.Contains(item.Id)).ToList());
                    retVal.AddRange(noGisList.Where(item => !gisIds.Contains(item.Id)));
                }
                else retVal.AddRange(noGisList);
            }
            else
                gisList = outputBaseObjectList;

            foreach (var item in gisList)
            {
                // Only smartphones pass their Radius, so items of any other type are matched as
                // points.
                if (typeof(T) == typeof(Smartphone))
                {
                    if (GisHelper.MatchGisInformation(item.Latitude, item.Longitude, item.Radius, gisItem.AreaList)) retVal.Add(item);
                }
                else
                {
                    if (GisHelper.MatchGisInformation(item.Latitude, item.Longitude, null, gisItem.AreaList)) retVal.Add(item);
                }
            }

            // Any object whose own position and radius fall inside an area adds every input item
            // with that KindId. These items come from the whole input list, including items
            // already added above.
            if (gisInformationObjects != null && gisInformationObjects.Count > 0)
            {
                var smartphoneIdList = new List<int>();
                var matchingList = gisInformationObjects.Where(gisInformationObject =>
                    GisHelper.MatchGisInformation(gisInformationObject.Latitude, gisInformationObject.Longitude,
                        gisInformationObject.Radius, gisItem.AreaList)).ToList();
                smartphoneIdList.AddRange(matchingList.Select(gisInformationObject => gisInformationObject.KindId));
                retVal.AddRange(outputBaseObjectList.Where(smartphone => smartphoneIdList.Contains(smartphone.Id)));
            }

            return retVal;
        }

        public static void FillActiveOutputTable<T>(GlobalDataManager globalDataManager, IEnumerable<T> inputList, int alertId, OutputType outputKind)
            where T : OutputBaseObject
        {
            // A null list writes nothing, and an empty list makes no call because batchCounter
            // stays 0.
            if (inputList == null) return;
            var batchCounter = 0;
            // This one array is reused: it is sent when full and then overwritten from slot 0.
            var batchList = new ActiveOutput[BatchSize];
            foreach (var item in inputList)
            {
                batchList[batchCounter] = new ActiveOutput { AlertId = alertId, Kind = outputKind, KindId = item.Id };
                batchCounter++;
                if (batchCounter < BatchSize) continue;
                globalDataManager.ActiveOutputDataManager.CreateActiveOutputs(batchList);
                batchCounter = 0;
            }
            if (batchCounter <= 0) return;
            // For example, 250 items give two full calls of 100 each, and the last 50 are copied
            // into a 50-slot array so that older entries left in the reused buffer are not sent.
            var lastBatchList = new ActiveOutput[batchCounter];
            Array.Copy(batchList, lastBatchList, batchCounter);
            globalDataManager.ActiveOutputDataManager.CreateActiveOutputs(lastBatchList);
        }
    }
}
