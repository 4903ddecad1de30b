/*
 * Collects the claim items entered on the form and renders them as an XML document that becomes
 * the request payload. It also reports their count and the sum of their amounts as strings for the
 * form's text boxes. ClaimItems keeps the items in a list in insertion order. ClaimItem holds one
 * item's five strings and fills a fixed XML template when converted to text.
 */
using System.Collections.Generic;

namespace CSharpExample
{
    partial class HealthpointSimulator
    {
        private class ClaimItems
        {
            public void Add(ClaimItem claimItem)
            {
                _claimItems.Add(claimItem);
            }
            /// <summary>
            /// Amounts are parsed only here, so a non-numeric amount is accepted by Add but makes
            /// Convert.ToInt32 throw. For amounts "10008" and "500" the result is "10508", and an
            /// empty list gives "0".
            /// </summary>
            public string Sum()
            {
                int sum = 0;
                foreach (var item in _claimItems)
                {
                    sum += System.Convert.ToInt32(item.Amount);
                }
                return sum.ToString();
            }

            public string Count()
            {
                return _claimItems.Count.ToString();
            }

            private List<ClaimItem> _claimItems = new List<ClaimItem>();

            public override string ToString()
            {
                // With no items the output is just the declaration and an empty root element;
                // string.Concat calls each item's ToString to append its block.
                string all = "<?xml version='1.0' encoding='utf-8'?>\r\n<healthpoint-claim-items>";
                foreach (var item in _claimItems)
                {
                    all = string.Concat(all, item);
                }
                all += "\r\n</healthpoint-claim-items>";

                return all;
            }
        }

        private class ClaimItem
        {
            private string _amount = "0";
            private string _itemCode = "00001";
            private string _serviceRef = "01";
            private string _patientID = "21";
            private string _serviceDate = "20131017";

            public ClaimItem(string amount, string itemCode, string serviceRef, string patientId, string serviceDate)
            {
                _amount = amount;
                _itemCode = itemCode;
                _serviceRef = serviceRef;
                _patientID = patientId;
                _serviceDate = serviceDate;
            }

            public string Amount { get { return _amount; }  }

            public override string ToString()
            {
                string template = "\r\n    <claim-item>\r\n" +
              "      <claim-amount>{0}</claim-amount>\r\n" +
              "      <service-code>{1}</service-code>\r\n" +
              "      <service-reference>{2}</service-reference>\r\n" +
              "      <patient-id>{3}</patient-id>\r\n" +
              "      <service-date>{4}</service-date>\r\n" +
              "      <description>test item</description>\r\n" +
              "    </claim-item>";
                return string.Format(template, _amount, _itemCode, _serviceRef, _patientID, _serviceDate);
            }
        }
    }
}
