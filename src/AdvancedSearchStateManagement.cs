/*
 * Keeps named pieces of XML in a file-backed XML document, each stored as a DATA element with a
 * Name attribute under a STATE root. The constructor makes the file's folder, then either loads
 * the file or creates it with an empty STATE root and saves it. SetStateData, RemoveAll and
 * RemoveStateData change the in-memory document and then save all of it to the same path, so the
 * file matches the document after each change. The two GetStateData overloads only read, and hand
 * back null when no DATA carries the given name.
 */
using System;
using System.IO;
using System.Xml;
using Welbeza.WebServices.ALDAMWS;

namespace Welbeza.Solutions.Facade.DAMFacade
{
    public class AdvancedSearchStateManagement 
    {
        #region Public & Private membres
        /// <summary>
        /// The document is public, so edits made to it directly reach the file only when one of the
        /// saving methods runs next.
        /// </summary>
        public  XmlDocument StateXMLDoc;
        /// <summary>
        /// Set once by the constructor; each Save in this class writes to this path.
        /// </summary>
        private string StateFilePath = null;

        public AdvancedSearchStateManagement(string FilePath) :base()
        {
            XmlNode tmpNode = null ;
            DirectoryInfo objDirInfo = null;
            int indexLastSlash = 0;
            try
            {
                StateFilePath = FilePath;
                // The folder is whatever precedes the last backslash or slash; with neither,
                // LastIndexOfAny gives -1 and Substring throws.
                indexLastSlash = StateFilePath.LastIndexOfAny(new char[] { '\\', '/' });
                objDirInfo = new DirectoryInfo(StateFilePath.Substring(0, indexLastSlash));

                // Creating the folder before loading lets the first Save below succeed on a fresh
                // path.
                if (!objDirInfo.Exists) 
                {
                    objDirInfo.Create();
                }
                StateXMLDoc= new XmlDocument();
                if (File.Exists(StateFilePath))
                {
                    StateXMLDoc.Load(StateFilePath);
                }
                else
                {
                    // A new file starts with a single empty STATE root, which SetStateData looks
                    // for before adding entries.
                    tmpNode = StateXMLDoc.CreateElement("STATE");
                    StateXMLDoc.AppendChild(tmpNode);
                    StateXMLDoc.Save(StateFilePath);
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        public void SetStateData(string StateDataName,string StateData) 
        {
            XmlElement tmpNode = null;
            XmlNode PathNode = null;
            try
            {
                // With no STATE element anywhere, nothing is added, but the document is still
                // saved.
                if (StateXMLDoc.SelectNodes("//STATE").Count > 0) 
                {
                    // Writing a name that already exists replaces that DATA's content, so names
                    // written through this method stay single entries.
                    PathNode = StateXMLDoc.SelectSingleNode("//STATE/DATA[@Name='" + StateDataName + "']");
                    if (PathNode != null)
                    {
                        ((XmlElement)PathNode).InnerXml=StateData;
                    }
                    else 
                    {
                        tmpNode = StateXMLDoc.CreateElement("DATA");
                        tmpNode.SetAttribute("Name", StateDataName);
                        // StateData is parsed as an XML fragment, so malformed markup throws here
                        // and is rethrown before the Save, leaving the file unchanged.
                        tmpNode.InnerXml = StateData;
                        // New entries go under the document's root element.
                        StateXMLDoc.DocumentElement.AppendChild(tmpNode);  
                    }
                }
                StateXMLDoc.Save(StateFilePath);
            }
            catch (Exception Ex) 
            {
                throw Ex;
            }
        }

        /// <summary>
        /// Hands back the live DATA element itself; changing it alters the document but is not
        /// saved until a writing method runs.
        /// </summary>
        public void GetStateData(string StateDataName, ref XmlNode StateDataNode)
        {
            try
            {
                StateDataNode = null;
                // Unlike SetStateData, this lookup finds DATA elements at any depth, not only
                // under STATE.
                if (StateXMLDoc.SelectNodes("//DATA[@Name='" + StateDataName + "']").Count > 0)
                {
                    StateDataNode =StateXMLDoc.SelectSingleNode("//DATA[@Name='" + StateDataName + "']");
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        /// <summary>
        /// Hands back the entry's markup as text; for example, after SetStateData("Q",
        /// "&lt;A/&gt;") this gives "&lt;A/&gt;".
        /// </summary>
        public void GetStateData(string StateDataName, ref string StateData)
        {
            try
            {
                StateData = null;
                if (StateXMLDoc.SelectNodes("//DATA[@Name='" + StateDataName + "']").Count > 0)
                {
                    StateData = StateXMLDoc.SelectSingleNode("//DATA[@Name='" + StateDataName + "']").InnerXml;
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        public void RemoveAll() 
        {
            try
            {
                // Clears the root's children and attributes but keeps the root element, so later
                // SetStateData calls still find it.
                StateXMLDoc.DocumentElement.RemoveAll();
                StateXMLDoc.Save(StateFilePath);
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }

        public void RemoveStateData(string StateDataName) 
        {
            XmlNode tmpNode = null;

            try
            {
                tmpNode = StateXMLDoc.SelectSingleNode("//DATA[@Name='" + StateDataName + "']");
                if (tmpNode != null) 
                {
                    // RemoveChild works only on a direct child of the root; a matching DATA nested
                    // deeper makes it throw.
                    StateXMLDoc.DocumentElement.RemoveChild(tmpNode);
                    StateXMLDoc.Save(StateFilePath);
                }
            }
            catch (Exception Ex)
            {
                throw Ex;
            }
        }
        #endregion
    }
}
