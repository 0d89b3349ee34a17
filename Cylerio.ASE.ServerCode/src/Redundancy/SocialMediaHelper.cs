/*
 * Collects the social media accounts linked to an alert's site groups and records which of them
 * will post, then turns an account list into posting jobs. FillActiveOutput merges the group ids,
 * loads the accounts, drops those without PostInformation and runs FillActiveOutput2 once for
 * Twitter and once for Facebook. FillActiveOutput2 removes duplicate posts, applies the GIS
 * filter, writes the output table and adds to the alert's totals. SendSocialMedia cuts its list
 * into consecutive runs sharing country and language codes, and the private overload turns each
 * run into one job, queued with the manager or, without message text, closed with an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Timers;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.CommonLibrary;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.ServerCode.DataManagers;
using Cylerio.ASE.ServerCode.Social_Media;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.SocialMedia;
using System.Collections.Concurrent;
using System.Xml.Serialization;
using Cylerio.ASE.DataModel.Interfaces;
using System.Data;


namespace Cylerio.ASE.ServerCode.Redundancy
{
    class SocialMediaHelper
    {
        public void FillActiveOutput(List<Site> socialMediaSiteList, GlobalDataManager globalDataManager, ConfigurationSettings configurationSettings, AlertMessageBase alert, Gis gisItem)
        {

            //lägg ihop alla grupp ider
            List<int> groupIdList = new List<int>();
            foreach (ISite item in socialMediaSiteList)
            {
                groupIdList.AddRange(item.GroupList);
            }
            // Several sites can share a group, so ids are made distinct before the lookup; groups
            // [1,2] and [2,3] give [1,2,3].
            groupIdList = groupIdList.Distinct().ToList();

            List<SocialMediaAccount> socialMediaAccounts = null;
            // With no group ids the list stays null and nothing is filled for either kind.
            if (groupIdList.Count > 0)
            {
                socialMediaAccounts = globalDataManager.SocialMediaAccountsDataManager.GetSocialMediaAccountListByGroupIdList(groupIdList);
            }
            //remove all socialMediaAccounts without content
            if (socialMediaAccounts != null)
            {
                int i = 0;
                // The index only advances when nothing is removed, because RemoveAt shifts the
                // next account into position i.
                while (i < socialMediaAccounts.Count)
                {
                    if (string.IsNullOrWhiteSpace(socialMediaAccounts[i].PostInformation))
                    {
                        socialMediaAccounts.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
                // Both calls get the same filtered list; FillActiveOutput2 first copies out the
                // accounts of its own kind, so the first call's removals don't affect the second.
                FillActiveOutput2(globalDataManager, configurationSettings, alert, gisItem, socialMediaAccounts, SocialMediaKind.Twitter);
                FillActiveOutput2(globalDataManager, configurationSettings, alert, gisItem, socialMediaAccounts, SocialMediaKind.Facebook);
            }
        }

        public static List<SocialMediaJob> SendSocialMedia(List<SocialMediaAccount> socialMediaAccounts, SocialMediaApp socialMediaApp, SocialMediaKind kind, ConfigurationSettings configurationSettings, SocialMediaManager socialMediaManager, AlertMessageBase alert)
        {
            // Callers get null, not an empty list, when there is nothing to send or no app.
            if (socialMediaAccounts == null || socialMediaAccounts.Count == 0 || socialMediaApp == null)
            {
                return null;
            }
            List<SocialMediaAccount> ismsList = new List<SocialMediaAccount>();

            // The first batch takes its codes from the first account; a new batch starts only when
            // a later account differs, so unsorted input can yield several batches for one
            // country.
            string currentCountryCode = socialMediaAccounts[0].CountryCode;
            string currentLanguageCode = socialMediaAccounts[0].LanguageCode;

            int maxNumOfTries = configurationSettings.SocialMediaConfigSettings.MaxNumOfTries;

            List<SocialMediaJob> jobList = new List<SocialMediaJob>();
            for (int i = 0; i < socialMediaAccounts.Count; i++)
            {
                //check if country has changed
                if (socialMediaAccounts[i].CountryCode != currentCountryCode || socialMediaAccounts[i].LanguageCode != currentLanguageCode)
                {
                    // The finished batch is sent before switching codes; accounts SE/sv, SE/sv,
                    // NO/nb give one call with two accounts here and one with the last account
                    // after the loop.
                    SendSocialMedia(socialMediaApp, configurationSettings, currentCountryCode, currentLanguageCode, alert, ismsList, maxNumOfTries, kind, socialMediaManager, jobList);
                    //changes countries and cleans up list
                    ismsList.Clear();
                    currentCountryCode = socialMediaAccounts[i].CountryCode;
                    currentLanguageCode = socialMediaAccounts[i].LanguageCode;
                }
                //add unit to country list
                ismsList.Add(socialMediaAccounts[i]);
            }
            //send alert last country
            if (ismsList.Count > 0)
            {
                // The loop only flushes on a code change, so the last batch is sent here.
                SendSocialMedia(socialMediaApp, configurationSettings, currentCountryCode, currentLanguageCode, alert, ismsList, maxNumOfTries, kind, socialMediaManager, jobList);
            }

            return jobList;
        }

        private static void SendSocialMedia(
            SocialMediaApp socialMediaApp,
            ConfigurationSettings configurationSettings,
            string countryCode,
            string languageCode,
            AlertMessageBase alert,
            List<SocialMediaAccount> ismsList,
            int maxNumOfTries,
            SocialMediaKind kind,
            SocialMediaManager socialMediaManager,
            List<SocialMediaJob> jobList)
        {
            string message = null;

            try
            {
                // An empty result falls back to the configured default country and language; any
                // exception is logged and leads to the no-message path below.
                message = alert.GetSocialMediaMessage(countryCode, languageCode, kind);
                if (string.IsNullOrEmpty(message))
                {
                    message = alert.GetSocialMediaMessage(configurationSettings.LanguageSettings.DefaultCountryCode, configurationSettings.LanguageSettings.DefaultLanguageCode, kind);
                }
            }
            catch (Exception E)
            {
                Logger.LogException(E);
            }

            if (string.IsNullOrEmpty(message))
            {
                // Without text the job is not handed to the manager; it gets an error, is still
                // returned in jobList and is forced done so it counts as finished.
                SocialMediaJob job = new SocialMediaJob(AlertDataManager.GetUniqueJobId(), ismsList, maxNumOfTries, kind);
                var t = new Error(alert.MessageId, "Social Media", "No message found for country: " + countryCode + " and language: " + languageCode);
                job.AddError(t, false);
                jobList.Add(job);
                job.ForceJobDone();
                return;
            }
            SocialMediaJob smJob = new SocialMediaJob(AlertDataManager.GetUniqueJobId(), ismsList, maxNumOfTries, kind) { Message = message };
            // Only jobs with message text are queued for posting through the given app.
            socialMediaManager.AddSocialMediaJob(smJob, socialMediaApp);
            jobList.Add(smJob);
        }

        private static void FillActiveOutput2(GlobalDataManager globalDataManager, ConfigurationSettings configurationSettings, AlertMessageBase alert, Gis gisItem, List<SocialMediaAccount> socialMediaAccounts, SocialMediaKind kind)
        {
            List<SocialMediaAccount> koList = socialMediaAccounts.Where((item) => item.Kind == kind).ToList();

            int i = 0;
            // Kind is the same for every item after the filter, so this sorts by PostInformation,
            // putting equal posts next to each other; the loop then keeps one of each, so [a, a,
            // b] becomes [a, b].
            koList = koList.OrderBy((item) => item.Kind).ThenBy(n => n.PostInformation).ToList();
            while (i < koList.Count - 1)
            {
                if (koList[i].PostInformation == koList[i + 1].PostInformation)
                {
                    koList.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }

            // The GIS filter may return null, in which case no output is recorded and the totals
            // are unchanged.
            koList = ActiveOutputHelper.GetGisList(gisItem, koList, null, configurationSettings.GisSettings.IncludeNoGisDefault);

            if (koList != null)
            {
                // Orders by country and then language, the same order SendSocialMedia relies on to
                // build one batch per code pair.
                koList = koList.OrderBy(item => item.CountryCode).ThenBy(item => item.LanguageCode).ToList();
                // Every kind except Facebook maps to the Twitter output type.
                OutputType outputType = OutputType.Twitter;
                if (kind == SocialMediaKind.Facebook)
                {
                    outputType = OutputType.Facebook;
                }
                ActiveOutputHelper.FillActiveOutputTable(globalDataManager, koList, alert.Id, outputType);
                if (kind == SocialMediaKind.Facebook)
                {
                    // Totals grow with +=, so running this twice for the same alert counts the
                    // accounts twice.
                    alert.AlertInfo.AllOutputs.CountOfFacebook.Total += koList.Count;
                }
                else
                {
                    alert.AlertInfo.AllOutputs.CountOfTwitter.Total += koList.Count;
                }
            }
        }



    }
}
