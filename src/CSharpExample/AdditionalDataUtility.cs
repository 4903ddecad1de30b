/*
 * Turns an XML fragment of additional data into readable text, one "name : value" line per
 * element. The fragment is wrapped in a made-up root element so that several sibling elements
 * parse as one document, and the result is then read node by node.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace CSharpExample
{
    static class AdditionalDataUtility
    {
        /// <summary>
        /// Converts the Additional Data Xml into a display-friendly format.
        /// </summary>
        /// <param name="additionalDataXml">Additional Data as Xml fragment.</param>
        /// <returns></returns>
        public static string AdditionalDataXmlToFormattedString(string additionalDataXml)
        {
            var formattedDataBuilder = new StringBuilder();

            // Without the wrapper root, a fragment with more than one top-level element would make
            // the reader throw.
            using (var reader =
                XmlReader.Create(new StringReader("<wrapper>" + additionalDataXml + "</wrapper>")))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            var anyNonWrapper = !reader.Name.Equals("wrapper");
                            if (anyNonWrapper)
                            {
                                formattedDataBuilder.Append(reader.Name + " : ");
                            }
                            break;
                        case XmlNodeType.Text:
                            formattedDataBuilder.Append(reader.Value);
                            break;
                        case XmlNodeType.EndElement:
                            // Example: "<a>1</a><b>2</b>" yields "a : 1" and a newline, then "b :
                            // 2" and a newline, then one more newline for the wrapper's own end
                            // tag.
                            formattedDataBuilder.Append(Environment.NewLine);
                            break;
                    }
                }
            }

            return formattedDataBuilder.ToString();
        }

        
    }
}
