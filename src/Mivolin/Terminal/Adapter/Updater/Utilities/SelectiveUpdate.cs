/*
 * Decides, from include and exclude lists read out of XML, whether an update applies to a terminal
 * identified by a mid and tid. A "*" mid in one list makes that list the wildcard side, and the
 * other list then holds the exceptions checked against the terminal.
 */
using System.Collections.Generic;
using System.Xml;

namespace Mivolin.Terminal.Adapter.Updater.Utilities
{
    public class SelectiveUpdate : ISelectiveUpdate
    {
        public IList<PosDetail> ConvertXMLToPosDetailList(XmlDocument doc, string xpath)
        {
            IList<PosDetail> posDetail = new List<PosDetail>();
            // Each node the XPath matches becomes one entry built from its mid and tid attributes.
            // No matches give an empty list.
            XmlNodeList list = doc.SelectNodes(xpath);
            if (list != null)
            {
                foreach (XmlNode node in list)
                    posDetail.Add(new PosDetail(node.Attributes["mid"].Value, node.Attributes["tid"].Value));                                
            }
            return posDetail;
        }

        public bool UpdateSelected(string mid, string tid, IList<PosDetail> includeValues, IList<PosDetail> excludeValues)
        {
            // A terminal with neither a mid nor a tid always gets the update.
            if (string.IsNullOrEmpty(mid) && string.IsNullOrEmpty(tid)) return true;

            var updateApply = false;

            // The include list is checked first. If neither list has a "*" mid, the update does
            // not apply. Example: with exclude [(*,*)] and include [(M1,T1)], terminal M1/T1 makes
            // the algorithm return false, so the update applies, while M2/T1 gets true and is
            // skipped.
            if (ContainsMid(includeValues, "*"))
                updateApply = UpdateAlgorithm(mid, tid, includeValues, excludeValues);
            else if (ContainsMid(excludeValues, "*"))
                updateApply = !UpdateAlgorithm(mid, tid, excludeValues, includeValues);

            return updateApply;
        }

        private bool ContainsMid(IEnumerable<PosDetail> values, string mid)
        {
            foreach (var posDetail in values)
                if (posDetail.Mid == mid) return true;

            return false;
        }

        private string TidValue(IEnumerable<PosDetail> values, string mid)
        {
            foreach (var posDetail in values)
                if (posDetail.Mid == mid) return posDetail.Tid;

            return string.Empty;
        }

        /// <summary>
        /// Returns true unless the mid appears in the other list with this exact tid or with "*". A
        /// "*" tid there is overridden when the starred list holds the same mid with this exact
        /// tid. Only the first entry for each mid counts.
        /// </summary>
        private bool UpdateAlgorithm(string mid, string tid,
            IEnumerable<PosDetail> staredList,
            IEnumerable<PosDetail> nonStaredList)
        {
            var updateApply = true;
            if (ContainsMid(nonStaredList, mid))
            {
                if (TidValue(nonStaredList, mid) == tid)
                    updateApply = false;
                else if (TidValue(nonStaredList, mid) == "*")
                {
                    updateApply = false;
                    if (ContainsMid(staredList, mid) && TidValue(staredList, mid) == tid)
                        updateApply = true;
                }
            }

            return updateApply;
        }
    }

    public class PosDetail
    {
        private readonly string _mid;
        private readonly string _tid;

        public PosDetail(string mid, string tid)
        {
            _mid = mid;
            _tid = tid;
        }
        
        public string Mid
        {
            get
            {
                return _mid;
            }
        }

        public string Tid
        {
            get
            {
                return _tid;
            }
        }
    }    
}
