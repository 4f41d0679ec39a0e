// Stand-in for the platform's DAM server and its database: one in-process store shared by every service proxy
// in stubs/ for the life of the process. It holds entities by type (each a set of fields, ids assigned on create),
// the named relationships between them, a file area, and evaluates the search requests that src/ and config/
// send. Seed data that no job creates (users, tenant settings, asset processes) comes from DamStoreSeed.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;

namespace Welbeza.WebServices
{
    /// <summary>The in-process DAM store behind the service stand-ins.</summary>
    public class DamStore
    {
        private class Relation
        {
            public string Name, ParentType, ChildType;
            public ulong ParentID, ChildID;
        }

        /// <summary>One filter of a search: a field, an operator and a value, reached through a relationship path.</summary>
        private class Filter
        {
            public string[] Path;
            public string Field, Operator, Value;
            public bool HasID;
        }

        /// <summary>One level of a search: what it selects, filters and sorts, and the relationships it nests.</summary>
        private class QueryNode
        {
            public string Relationship;
            public List<KeyValuePair<string, string>> Select;
            public List<Filter> Filters = new List<Filter>();
            public List<string> SearchTerms = new List<string>();
            public List<KeyValuePair<string, bool>> Sort = new List<KeyValuePair<string, bool>>();
            public List<QueryNode> Children = new List<QueryNode>();
            public string AuthUser;
            public int AuthRank;
        }

        private static DamStore obj_Instance;
        private static readonly object obj_InstanceLock = new object();

        private readonly Dictionary<string, SortedDictionary<ulong, Dictionary<string, string>>> dic_Entities =
            new Dictionary<string, SortedDictionary<ulong, Dictionary<string, string>>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Relation> lst_Relations = new List<Relation>();
        // Ids go on from one process to the next, as a database's do, so that files cached under an id (downloads,
        // thumbnails) are never taken for another object's.
        private ulong ul_NextID = (ulong)((DateTime.UtcNow - new DateTime(2020, 1, 1)).Ticks / TimeSpan.TicksPerMillisecond) * 100;

        /// <summary>The store of this process, loaded with the seed data on first use.</summary>
        public static DamStore Instance
        {
            get
            {
                lock (obj_InstanceLock)
                {
                    if (obj_Instance == null)
                    {
                        obj_Instance = new DamStore();
                        obj_Instance.LoadSeed(Welbeza.Solutions.ALSolutionCommon.GetInstallationDir() + "stubs/DamStoreSeed.xml");
                    }
                    return obj_Instance;
                }
            }
        }

        /// <summary>The folder where the store keeps the files of renditions.</summary>
        public string FileArea
        {
            get
            {
                string str_Dir = Welbeza.Solutions.ALSolutionCommon.GetInstallationDir() + "store/files/";
                Directory.CreateDirectory(str_Dir);
                return str_Dir;
            }
        }

        private void LoadSeed(string str_Path)
        {
            if (!File.Exists(str_Path))
                return;
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.Load(str_Path);
            foreach (XmlElement obj_Entity in obj_Doc.DocumentElement.SelectNodes("*"))
            {
                if (obj_Entity.Name == "RELATIONSHIP")
                {
                    Relate(obj_Entity.GetAttribute("Name"), obj_Entity.GetAttribute("ParentType"), ulong.Parse(obj_Entity.GetAttribute("ParentID")),
                        obj_Entity.GetAttribute("ChildType"), ulong.Parse(obj_Entity.GetAttribute("ChildID")));
                    continue;
                }
                Dictionary<string, string> dic_Fields = FieldsOf(obj_Entity);
                string str_IdValue;
                if (dic_Fields.TryGetValue(obj_Entity.Name + "ID", out str_IdValue))
                {
                    ulong ul_Id = ulong.Parse(str_IdValue);
                    Table(obj_Entity.Name)[ul_Id] = dic_Fields;
                    ul_NextID = Math.Max(ul_NextID, ul_Id + 1);
                }
                else
                    Create(obj_Entity.Name, dic_Fields);
            }
        }

        #region Entities

        /// <summary>The fields of an XML element's children: text, or inner XML for a child that holds elements.</summary>
        public static Dictionary<string, string> FieldsOf(XmlNode Element)
        {
            Dictionary<string, string> dic_Fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (XmlNode obj_Child in Element.ChildNodes)
            {
                if (obj_Child.NodeType != XmlNodeType.Element)
                    continue;
                dic_Fields[obj_Child.Name] = obj_Child.SelectSingleNode("*") != null ? obj_Child.InnerXml : obj_Child.InnerText;
            }
            return dic_Fields;
        }

        private SortedDictionary<ulong, Dictionary<string, string>> Table(string str_Type)
        {
            SortedDictionary<ulong, Dictionary<string, string>> dic_Table;
            if (!dic_Entities.TryGetValue(str_Type, out dic_Table))
            {
                dic_Table = new SortedDictionary<ulong, Dictionary<string, string>>();
                dic_Entities[str_Type] = dic_Table;
            }
            return dic_Table;
        }

        /// <summary>Creates an entity; its id field ({TYPE}ID) is set to a new id, which is returned.</summary>
        public ulong Create(string Type, Dictionary<string, string> Fields)
        {
            lock (this)
            {
                ulong ul_Id = ul_NextID++;
                Dictionary<string, string> dic_Entity = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                dic_Entity[Type + "ID"] = ul_Id.ToString();
                foreach (KeyValuePair<string, string> obj_Field in Fields)
                    if (!string.Equals(obj_Field.Key, Type + "ID", StringComparison.OrdinalIgnoreCase))
                        dic_Entity[obj_Field.Key] = obj_Field.Value;
                Table(Type)[ul_Id] = dic_Entity;
                return ul_Id;
            }
        }

        /// <summary>The fields of an entity, or null when there is none with this id.</summary>
        public Dictionary<string, string> Get(string Type, ulong ID)
        {
            lock (this)
            {
                SortedDictionary<ulong, Dictionary<string, string>> dic_Table;
                Dictionary<string, string> dic_Entity;
                return dic_Entities.TryGetValue(Type, out dic_Table) && dic_Table.TryGetValue(ID, out dic_Entity) ? dic_Entity : null;
            }
        }

        /// <summary>
        /// The ids of the entities of a type whose field Field equals Value, ignoring case (an entity without the
        /// field does not match); of every entity of the type when Field is null.
        /// </summary>
        public List<ulong> Find(string Type, string Field, string Value)
        {
            lock (this)
            {
                List<ulong> lst_Ids = new List<ulong>();
                foreach (KeyValuePair<ulong, Dictionary<string, string>> obj_Entity in Table(Type))
                {
                    string str_Value;
                    if (Field == null || (obj_Entity.Value.TryGetValue(Field, out str_Value) && string.Equals(str_Value, Value, StringComparison.OrdinalIgnoreCase)))
                        lst_Ids.Add(obj_Entity.Key);
                }
                return lst_Ids;
            }
        }

        /// <summary>Sets fields of an entity; false when there is none with this id.</summary>
        public bool Update(string Type, ulong ID, Dictionary<string, string> Fields)
        {
            lock (this)
            {
                Dictionary<string, string> dic_Entity = Get(Type, ID);
                if (dic_Entity == null)
                    return false;
                foreach (KeyValuePair<string, string> obj_Field in Fields)
                    if (!string.Equals(obj_Field.Key, Type + "ID", StringComparison.OrdinalIgnoreCase))
                        dic_Entity[obj_Field.Key] = obj_Field.Value;
                return true;
            }
        }

        /// <summary>Removes an entity and every relationship it takes part in; false when there is none.</summary>
        public bool Delete(string Type, ulong ID)
        {
            lock (this)
            {
                for (int i = lst_Relations.Count - 1; i >= 0; i--)
                {
                    Relation obj_Relation = lst_Relations[i];
                    if ((obj_Relation.ParentID == ID && obj_Relation.ParentType == Type) || (obj_Relation.ChildID == ID && obj_Relation.ChildType == Type))
                        lst_Relations.RemoveAt(i);
                }
                return Table(Type).Remove(ID);
            }
        }

        #endregion Entities

        #region Relationships

        /// <summary>Relates a parent to a child under a relationship name, once.</summary>
        public void Relate(string Name, string ParentType, ulong ParentID, string ChildType, ulong ChildID)
        {
            lock (this)
            {
                foreach (Relation obj_Relation in lst_Relations)
                    if (obj_Relation.Name == Name && obj_Relation.ParentID == ParentID && obj_Relation.ChildID == ChildID)
                        return;
                Relation obj_New = new Relation();
                obj_New.Name = Name;
                obj_New.ParentType = ParentType;
                obj_New.ParentID = ParentID;
                obj_New.ChildType = ChildType;
                obj_New.ChildID = ChildID;
                lst_Relations.Add(obj_New);
            }
        }

        /// <summary>Removes relationships of a name; a null parent or child id matches any.</summary>
        public void Unrelate(string Name, ulong? ParentID, ulong? ChildID)
        {
            lock (this)
            {
                for (int i = lst_Relations.Count - 1; i >= 0; i--)
                {
                    Relation obj_Relation = lst_Relations[i];
                    if (obj_Relation.Name == Name && (ParentID == null || obj_Relation.ParentID == ParentID.Value) && (ChildID == null || obj_Relation.ChildID == ChildID.Value))
                        lst_Relations.RemoveAt(i);
                }
            }
        }

        /// <summary>Ids of the children of a parent under a relationship name.</summary>
        public List<ulong> Children(string Name, ulong ParentID)
        {
            lock (this)
            {
                List<ulong> lst_Children = new List<ulong>();
                foreach (Relation obj_Relation in lst_Relations)
                    if (obj_Relation.Name == Name && obj_Relation.ParentID == ParentID)
                        lst_Children.Add(obj_Relation.ChildID);
                return lst_Children;
            }
        }

        /// <summary>Ids of the parents of a child under a relationship name.</summary>
        public List<ulong> Parents(string Name, ulong ChildID)
        {
            lock (this)
            {
                List<ulong> lst_Parents = new List<ulong>();
                foreach (Relation obj_Relation in lst_Relations)
                    if (obj_Relation.Name == Name && obj_Relation.ChildID == ChildID)
                        lst_Parents.Add(obj_Relation.ParentID);
                return lst_Parents;
            }
        }

        /// <summary>The first id of a list, 0 when it is empty.</summary>
        public static ulong FirstOf(List<ulong> Ids)
        {
            return Ids.Count == 0 ? 0 : Ids[0];
        }

        /// <summary>Every entity of a type, as type and id.</summary>
        private List<KeyValuePair<string, ulong>> AllOf(string str_Type)
        {
            List<KeyValuePair<string, ulong>> lst_Entities = new List<KeyValuePair<string, ulong>>();
            foreach (ulong ul_Id in Table(str_Type).Keys)
                lst_Entities.Add(new KeyValuePair<string, ulong>(str_Type, ul_Id));
            return lst_Entities;
        }

        /// <summary>
        /// The entities related to one through a relationship: its children when the name starts with its own type
        /// (SECTION_SUBSECTION from a SECTION), else its parents (SECTION_DIGITALASSET from a DIGITALASSET). From a
        /// type the store does not hold (RECYCLEBIN), {TYPE}_{OTHER} reaches every entity of the other type.
        /// </summary>
        private List<KeyValuePair<string, ulong>> Navigate(string str_Type, ulong ul_Id, string str_Name)
        {
            if (!dic_Entities.ContainsKey(str_Type) && str_Name.StartsWith(str_Type + "_", StringComparison.OrdinalIgnoreCase))
                return AllOf(str_Name.Substring(str_Type.Length + 1));
            bool b_Forward = str_Name.StartsWith(str_Type + "_", StringComparison.OrdinalIgnoreCase);
            List<KeyValuePair<string, ulong>> lst_Related = new List<KeyValuePair<string, ulong>>();
            foreach (Relation obj_Relation in lst_Relations)
            {
                KeyValuePair<string, ulong> obj_Other;
                if (obj_Relation.Name != str_Name)
                    continue;
                if (b_Forward && obj_Relation.ParentID == ul_Id && obj_Relation.ParentType == str_Type)
                    obj_Other = new KeyValuePair<string, ulong>(obj_Relation.ChildType, obj_Relation.ChildID);
                else if (!b_Forward && obj_Relation.ChildID == ul_Id && obj_Relation.ChildType == str_Type)
                    obj_Other = new KeyValuePair<string, ulong>(obj_Relation.ParentType, obj_Relation.ParentID);
                else
                    continue;
                if (Get(obj_Other.Key, obj_Other.Value) != null)
                    lst_Related.Add(obj_Other);
            }
            return lst_Related;
        }

        #endregion Relationships

        #region Search

        /// <summary>
        /// Evaluates a search request: a SEARCHCOLLECTION (or any wrapper) of SEARCH elements, or one SEARCH, in
        /// either request form (TARGETENTITY with SELECTLIST, FILTERLIST, SORTLIST and RELATIONSHIP; or FILTERLIST of
        /// FIELDNAME/FIELDVALUE/NAVIGATIONPATH filters with a FIELDCOLLECTION). The output is SEARCHOUTPUTXML holding
        /// a {TYPE}COLLECTION per search, or with Single the first search's {TYPE}COLLECTION alone. Null on success.
        /// </summary>
        public string Search(string InputXml, string UserID, bool Single, ref string OutputXml)
        {
            try
            {
                XmlDocument obj_Doc = new XmlDocument();
                obj_Doc.LoadXml(InputXml);
                List<XmlElement> lst_Searches = new List<XmlElement>();
                if (obj_Doc.DocumentElement.Name == "SEARCH")
                    lst_Searches.Add(obj_Doc.DocumentElement);
                else
                    foreach (XmlElement obj_Search in obj_Doc.SelectNodes("//SEARCH[not(ancestor::SEARCH)]"))
                        lst_Searches.Add(obj_Search);
                StringBuilder sb_Output = new StringBuilder();
                lock (this)
                {
                    foreach (XmlElement obj_Search in lst_Searches)
                    {
                        sb_Output.Append(RunSearch(obj_Search, UserID));
                        if (Single)
                            break;
                    }
                }
                OutputXml = Single && lst_Searches.Count > 0 ? sb_Output.ToString() : "<SEARCHOUTPUTXML>" + sb_Output + "</SEARCHOUTPUTXML>";
                return null;
            }
            catch (Exception ex)
            {
                return Welbeza.Solutions.ALSolutionCommon.PrepareErrorXML("SEARCHFAILED", ex.Message);
            }
        }

        private string RunSearch(XmlElement obj_Search, string str_UserID)
        {
            string str_Target = Text(obj_Search, "TARGETOBJECT");
            QueryNode obj_Root;
            XmlElement obj_TargetEntity = (XmlElement)obj_Search.SelectSingleNode("TARGETENTITY");
            if (obj_TargetEntity != null)
                obj_Root = ParseNSearchNode(obj_TargetEntity, null);
            else
                obj_Root = ParseFieldSearch(obj_Search);
            foreach (XmlNode obj_String in obj_Search.SelectNodes("SEARCHSTRING"))
                AddSearchTerms(obj_Root, obj_String.InnerText);
            List<KeyValuePair<string, ulong>> lst_Entities;
            if (dic_Entities.ContainsKey(str_Target))
                lst_Entities = AllOf(str_Target);
            else
                lst_Entities = new List<KeyValuePair<string, ulong>> { new KeyValuePair<string, ulong>(str_Target, 0) };
            StringBuilder sb_Out = new StringBuilder();
            sb_Out.Append('<').Append(str_Target).Append("COLLECTION>");
            // AUTHORIZATIONREQUIRED TRUE keeps, at every level, the sections and assets on which the caller (the
            // service's user, else SESSIONINFO/@UserID) holds at least PRIVILEGENAME (default READ).
            if (Text(obj_Search, "AUTHORIZATIONREQUIRED").Equals("TRUE", StringComparison.OrdinalIgnoreCase))
            {
                XmlElement obj_Session = (XmlElement)obj_Search.SelectSingleNode("SESSIONINFO");
                string str_Privilege = Text(obj_Search, "TARGETENTITY/PRIVILEGENAME");
                SetAuthorization(obj_Root, str_UserID ?? (obj_Session == null ? "" : obj_Session.GetAttribute("UserID")), RightRank(str_Privilege.Length == 0 ? "READ" : str_Privilege));
            }
            foreach (KeyValuePair<string, ulong> obj_Entity in Apply(obj_Root, lst_Entities))
                WriteEntity(sb_Out, obj_Root, obj_Entity);
            sb_Out.Append("</").Append(str_Target).Append("COLLECTION>");
            return sb_Out.ToString();
        }

        private static void SetAuthorization(QueryNode obj_Node, string str_User, int i_Rank)
        {
            obj_Node.AuthUser = str_User;
            obj_Node.AuthRank = i_Rank;
            foreach (QueryNode obj_Child in obj_Node.Children)
                SetAuthorization(obj_Child, str_User, i_Rank);
        }

        private static string Text(XmlNode obj_Node, string str_XPath)
        {
            XmlNode obj_Found = obj_Node.SelectSingleNode(str_XPath);
            return obj_Found == null ? "" : obj_Found.InnerText.Trim();
        }

        private static void AddSearchTerms(QueryNode obj_Node, string str_SearchString)
        {
            if (str_SearchString == null || str_SearchString.Trim().Length == 0 || str_SearchString.Contains("$SEARCHSTRING$"))
                return;
            foreach (string str_Term in str_SearchString.Split(new string[] { "$AL$" }, StringSplitOptions.RemoveEmptyEntries))
                if (str_Term.Trim().Length > 0)
                    obj_Node.SearchTerms.Add(SecurityDecode(str_Term.Trim()));
        }

        private static string SecurityDecode(string str_Value)
        {
            return str_Value.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
        }

        private QueryNode ParseNSearchNode(XmlElement obj_Element, string str_Relationship)
        {
            QueryNode obj_Node = new QueryNode { Relationship = str_Relationship };
            XmlNodeList lst_Select = obj_Element.SelectNodes("SELECTLIST/EXPRESSION");
            if (lst_Select.Count > 0)
            {
                obj_Node.Select = new List<KeyValuePair<string, string>>();
                foreach (XmlNode obj_Expression in lst_Select)
                {
                    string str_Field = Text(obj_Expression, "FIELDNAME");
                    string str_Alias = Text(obj_Expression, "ALIAS");
                    // An expression that names no field is no valid request: the search fails on it.
                    if (str_Field.Length == 0)
                        throw new ArgumentException("A SELECTLIST EXPRESSION has no FIELDNAME.");
                    obj_Node.Select.Add(new KeyValuePair<string, string>(str_Field, str_Alias.Length > 0 ? str_Alias : str_Field));
                }
            }
            foreach (XmlNode obj_Filter in obj_Element.SelectNodes("FILTERLIST/FILTER"))
            {
                string str_RelName = Text(obj_Filter, "RELATIONSHIPNAME");
                obj_Node.Filters.Add(new Filter
                {
                    Path = str_RelName.Length == 0 || str_RelName == str_Relationship ? new string[0] : SplitPath(str_RelName),
                    Field = Text(obj_Filter, "EXPRESSION"),
                    Operator = Text(obj_Filter, "OPERATOR"),
                    Value = Text(obj_Filter, "EXPRESSIONVALUE"),
                    HasID = obj_Filter.SelectSingleNode("FILTERID") != null
                });
            }
            foreach (XmlNode obj_String in obj_Element.SelectNodes("SEARCHSTRING"))
                AddSearchTerms(obj_Node, obj_String.InnerText);
            foreach (XmlNode obj_Sort in obj_Element.SelectNodes("SORTLIST/SORTEXPRESSION"))
                AddSort(obj_Node, Text(obj_Sort, "COLUMNNAME"), Text(obj_Sort, "SORTORDER"));
            foreach (XmlElement obj_Child in obj_Element.SelectNodes("RELATIONSHIP"))
                obj_Node.Children.Add(ParseNSearchNode(obj_Child, obj_Child.GetAttribute("NAME")));
            return obj_Node;
        }

        private QueryNode ParseFieldSearch(XmlElement obj_Search)
        {
            QueryNode obj_Root = new QueryNode();
            string str_Target = Text(obj_Search, "TARGETOBJECT");
            foreach (XmlNode obj_Filter in obj_Search.SelectNodes("FILTERLIST/FILTER"))
                obj_Root.Filters.Add(new Filter
                {
                    Path = SplitPath(Text(obj_Filter, "NAVIGATIONPATH"), str_Target),
                    Field = Text(obj_Filter, "FIELDNAME"),
                    Operator = Text(obj_Filter, "OPERATOR"),
                    Value = Text(obj_Filter, "FIELDVALUE")
                });
            XmlNodeList lst_Fields = obj_Search.SelectNodes("FIELDCOLLECTION/TARGETENTITYFIELDS/FIELD");
            if (lst_Fields.Count > 0)
            {
                obj_Root.Select = new List<KeyValuePair<string, string>>();
                foreach (XmlNode obj_Field in lst_Fields)
                    obj_Root.Select.Add(new KeyValuePair<string, string>(obj_Field.InnerText.Trim(), obj_Field.InnerText.Trim()));
                // The platform's search answers the target's own id, asked for or not.
                obj_Root.Select.Add(new KeyValuePair<string, string>(str_Target + "ID", str_Target + "ID"));
            }
            foreach (XmlElement obj_Related in obj_Search.SelectNodes("FIELDCOLLECTION/RELATEDENTITYFIELDS | FIELDCOLLECTION/RELATEDFACETFIELDS"))
            {
                QueryNode obj_Level = obj_Root;
                string[] arr_Path = SplitPath(obj_Related.GetAttribute("NavigationPath"), str_Target);
                foreach (string str_Rel in arr_Path)
                {
                    QueryNode obj_Next = null;
                    foreach (QueryNode obj_Child in obj_Level.Children)
                        if (obj_Next == null && obj_Child.Relationship == str_Rel)
                            obj_Next = obj_Child;
                    if (obj_Next == null)
                    {
                        obj_Next = new QueryNode { Relationship = str_Rel };
                        obj_Level.Children.Add(obj_Next);
                    }
                    obj_Level = obj_Next;
                }
                // ApplyFilter='Yes': the related rows are narrowed by the request's filters on this relationship's path.
                if (obj_Level != obj_Root && obj_Related.GetAttribute("ApplyFilter") == "Yes")
                    foreach (Filter obj_Filter in obj_Root.Filters)
                        if (string.Join("/", obj_Filter.Path) == string.Join("/", arr_Path))
                            obj_Level.Filters.Add(new Filter
                            {
                                Path = new string[0],
                                Field = obj_Filter.Field,
                                Operator = obj_Filter.Operator,
                                Value = obj_Filter.Value
                            });
                if (obj_Level == obj_Root || obj_Related.SelectSingleNode("FIELD") == null)
                    continue;
                if (obj_Level.Select == null)
                    obj_Level.Select = new List<KeyValuePair<string, string>>();
                foreach (XmlNode obj_Field in obj_Related.SelectNodes("FIELD"))
                    obj_Level.Select.Add(new KeyValuePair<string, string>(obj_Field.InnerText.Trim(), obj_Field.InnerText.Trim()));
            }
            AddSort(obj_Root, Text(obj_Search, "SORTCOLUMN"), Text(obj_Search, "SORTORDER"));
            return obj_Root;
        }

        // A navigation path of the old request form starts with the target's own type ("DIGITALASSET.DIGITALASSET_X"):
        // that first name is no relationship and is skipped.
        private static string[] SplitPath(string str_Path, string str_Type = null)
        {
            string[] arr_Path = (str_Path ?? "").Split(new char[] { '/', '.', ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < arr_Path.Length; i++)
                arr_Path[i] = arr_Path[i].Trim();
            if (str_Type == null || arr_Path.Length == 0 || !string.Equals(arr_Path[0], str_Type, StringComparison.OrdinalIgnoreCase))
                return arr_Path;
            string[] arr_Rest = new string[arr_Path.Length - 1];
            Array.Copy(arr_Path, 1, arr_Rest, 0, arr_Rest.Length);
            return arr_Rest;
        }

        private static void AddSort(QueryNode obj_Node, string str_Column, string str_Order)
        {
            if (str_Column.Length == 0 || str_Column.Contains("$"))
                return;
            obj_Node.Sort.Add(new KeyValuePair<string, bool>(str_Column, str_Order.StartsWith("DESC", StringComparison.OrdinalIgnoreCase)));
        }

        private List<KeyValuePair<string, ulong>> Apply(QueryNode obj_Node, List<KeyValuePair<string, ulong>> lst_Entities)
        {
            List<KeyValuePair<string, ulong>> lst_Result = new List<KeyValuePair<string, ulong>>();
            foreach (KeyValuePair<string, ulong> obj_Entity in lst_Entities)
                if (Matches(obj_Node, obj_Entity)
                    && (obj_Node.AuthUser == null || RightRank(AccessRight(obj_Entity.Key, obj_Entity.Value, obj_Node.AuthUser)) >= obj_Node.AuthRank))
                    lst_Result.Add(obj_Entity);
            // An insertion sort: stable, so entities that sort the same keep their order.
            for (int i = 1; i < lst_Result.Count; i++)
            {
                KeyValuePair<string, ulong> obj_Moved = lst_Result[i];
                int j = i - 1;
                while (j >= 0 && CompareEntities(obj_Node, lst_Result[j], obj_Moved) > 0)
                {
                    lst_Result[j + 1] = lst_Result[j];
                    j--;
                }
                lst_Result[j + 1] = obj_Moved;
            }
            return lst_Result;
        }

        /// <summary>Compares two entities by the sort columns of a level, each ascending or descending, in turn.</summary>
        private int CompareEntities(QueryNode obj_Node, KeyValuePair<string, ulong> obj_A, KeyValuePair<string, ulong> obj_B)
        {
            foreach (KeyValuePair<string, bool> obj_Sort in obj_Node.Sort)
            {
                int i_Order = CompareValues(FieldValue(obj_A, obj_Sort.Key) ?? "", FieldValue(obj_B, obj_Sort.Key) ?? "");
                if (i_Order != 0)
                    return obj_Sort.Value ? -i_Order : i_Order;
            }
            return 0;
        }

        private static int CompareValues(string str_A, string str_B)
        {
            double d_A, d_B;
            if (double.TryParse(str_A, NumberStyles.Float, CultureInfo.InvariantCulture, out d_A) && double.TryParse(str_B, NumberStyles.Float, CultureInfo.InvariantCulture, out d_B))
                return d_A.CompareTo(d_B);
            return string.Compare(str_A, str_B, StringComparison.OrdinalIgnoreCase);
        }

        private string FieldValue(KeyValuePair<string, ulong> obj_Entity, string str_Field)
        {
            Dictionary<string, string> dic_Fields = Get(obj_Entity.Key, obj_Entity.Value);
            string str_Value;
            return dic_Fields != null && dic_Fields.TryGetValue(str_Field, out str_Value) ? str_Value : null;
        }

        private bool Matches(QueryNode obj_Node, KeyValuePair<string, ulong> obj_Entity)
        {
            // EQUALTO filters without FILTERID on the same field and path are alternatives (OR); all others must hold.
            // The groups keep the order in which their first filters come; a filter of its own is a group of one.
            List<List<Filter>> lst_Groups = new List<List<Filter>>();
            Dictionary<string, List<Filter>> dic_Groups = new Dictionary<string, List<Filter>>();
            int i_Index = 0;
            foreach (Filter obj_Filter in obj_Node.Filters)
            {
                if (obj_Filter.Field.Length == 0 || obj_Filter.Value.Contains("$"))
                    continue;
                string str_Key = "#" + i_Index;
                if (!obj_Filter.HasID && (obj_Filter.Operator.Length == 0 || obj_Filter.Operator.Equals("EQUALTO", StringComparison.OrdinalIgnoreCase)))
                    str_Key = obj_Filter.Field.ToUpperInvariant() + "|" + string.Join("/", obj_Filter.Path);
                i_Index++;
                List<Filter> lst_Group;
                if (!dic_Groups.TryGetValue(str_Key, out lst_Group))
                {
                    lst_Group = new List<Filter>();
                    dic_Groups[str_Key] = lst_Group;
                    lst_Groups.Add(lst_Group);
                }
                lst_Group.Add(obj_Filter);
            }
            foreach (List<Filter> lst_Group in lst_Groups)
            {
                bool b_Held = false;
                foreach (Filter obj_Filter in lst_Group)
                    if (!b_Held)
                        b_Held = MatchesPath(obj_Entity, obj_Filter, 0);
                if (!b_Held)
                    return false;
            }
            Dictionary<string, string> dic_Fields = Get(obj_Entity.Key, obj_Entity.Value);
            foreach (string str_Term in obj_Node.SearchTerms)
                if (dic_Fields == null || !HasTerm(dic_Fields, str_Term))
                    return false;
            return true;
        }

        /// <summary>Whether a value of the fields holds the search term, ignoring case.</summary>
        private static bool HasTerm(Dictionary<string, string> dic_Fields, string str_Term)
        {
            foreach (string str_Value in dic_Fields.Values)
                if (str_Value != null && str_Value.IndexOf(str_Term, StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;
            return false;
        }

        private bool MatchesPath(KeyValuePair<string, ulong> obj_Entity, Filter obj_Filter, int i_Step)
        {
            // Through a relationship or to several related ids, a NOT operator must hold for all, any other for one.
            bool b_Not = obj_Filter.Operator.StartsWith("NOT", StringComparison.OrdinalIgnoreCase);
            if (i_Step < obj_Filter.Path.Length)
            {
                foreach (KeyValuePair<string, ulong> obj_Related in Navigate(obj_Entity.Key, obj_Entity.Value, obj_Filter.Path[i_Step]))
                    if (MatchesPath(obj_Related, obj_Filter, i_Step + 1) != b_Not)
                        return !b_Not;
                return b_Not;
            }
            string str_Value = FieldValue(obj_Entity, obj_Filter.Field);
            if (str_Value == null && obj_Filter.Field.EndsWith("ID", StringComparison.OrdinalIgnoreCase))
            {
                // {TYPE}ID of an entity related through any relationship, e.g. SECTIONID on an asset.
                string str_OtherType = obj_Filter.Field.Substring(0, obj_Filter.Field.Length - 2);
                List<string> lst_Ids = new List<string>();
                foreach (Relation obj_Relation in lst_Relations)
                    if ((obj_Relation.ParentType == obj_Entity.Key && obj_Relation.ParentID == obj_Entity.Value && obj_Relation.ChildType == str_OtherType)
                        || (obj_Relation.ChildType == obj_Entity.Key && obj_Relation.ChildID == obj_Entity.Value && obj_Relation.ParentType == str_OtherType))
                        lst_Ids.Add((obj_Relation.ParentID == obj_Entity.Value ? obj_Relation.ChildID : obj_Relation.ParentID).ToString());
                if (lst_Ids.Count > 0)
                {
                    foreach (string str_Id in lst_Ids)
                        if (Compare(str_Id, obj_Filter.Operator, obj_Filter.Value) != b_Not)
                            return !b_Not;
                    return b_Not;
                }
            }
            return Compare(str_Value ?? "", obj_Filter.Operator, obj_Filter.Value);
        }

        /// <summary>Compares a field's value with a filter value under a search operator.</summary>
        private static bool Compare(string str_Field, string str_Operator, string str_Value)
        {
            str_Value = SecurityDecode(str_Value ?? "");
            switch ((str_Operator ?? "").ToUpperInvariant().Replace("_", ""))
            {
                case "IN":
                    return InList(str_Value, str_Field);
                case "NOTIN":
                    return !InList(str_Value, str_Field);
                case "LIKE":
                case "CONTAINS":
                    return Like(str_Field, str_Value);
                case "NOTLIKE":
                    return !Like(str_Field, str_Value);
                case "STARTSWITH":
                    return str_Field.StartsWith(str_Value, StringComparison.OrdinalIgnoreCase);
                case "NOTEQUALTO":
                case "NOTEQUAL":
                    return CompareValues(str_Field, str_Value) != 0;
                case "GREATERTHAN":
                    return CompareValues(str_Field, str_Value) > 0;
                case "GREATERTHANEQUALTO":
                case "GREATERTHANOREQUALTO":
                    return CompareValues(str_Field, str_Value) >= 0;
                case "LESSTHAN":
                    return CompareValues(str_Field, str_Value) < 0;
                case "LESSTHANEQUALTO":
                case "LESSTHANOREQUALTO":
                    return CompareValues(str_Field, str_Value) <= 0;
                case "ISNULL":
                    return str_Field.Length == 0;
                case "ISNOTNULL":
                    return str_Field.Length > 0;
                default:
                    return CompareValues(str_Field, str_Value) == 0;
            }
        }

        /// <summary>Whether a list value ("('a', 'b')" or "a,b") holds the field's value, ignoring case.</summary>
        private static bool InList(string str_List, string str_Field)
        {
            foreach (string str_Item in str_List.Trim().TrimStart('(').TrimEnd(')').Split(','))
            {
                string str_Value = str_Item.Trim().Trim('\'', '"');
                if (str_Value.Length > 0 && string.Equals(str_Value, str_Field, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        private static bool Like(string str_Field, string str_Pattern)
        {
            string str_Plain = str_Pattern.Replace("%", "").Replace("*", "");
            if (str_Pattern.StartsWith("%") || str_Pattern.StartsWith("*"))
                return str_Pattern.EndsWith("%") || str_Pattern.EndsWith("*")
                    ? str_Field.IndexOf(str_Plain, StringComparison.OrdinalIgnoreCase) >= 0
                    : str_Field.EndsWith(str_Plain, StringComparison.OrdinalIgnoreCase);
            if (str_Pattern.EndsWith("%") || str_Pattern.EndsWith("*"))
                return str_Field.StartsWith(str_Plain, StringComparison.OrdinalIgnoreCase);
            return str_Field.IndexOf(str_Plain, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void WriteEntity(StringBuilder sb_Out, QueryNode obj_Node, KeyValuePair<string, ulong> obj_Entity)
        {
            sb_Out.Append('<').Append(obj_Entity.Key).Append('>');
            Dictionary<string, string> dic_Fields = Get(obj_Entity.Key, obj_Entity.Value) ?? new Dictionary<string, string>();
            // Every field when the level selects none, else the selected ones, each element name (alias) once.
            List<KeyValuePair<string, string>> lst_Fields = new List<KeyValuePair<string, string>>();
            if (obj_Node.Select == null)
            {
                foreach (string str_Key in dic_Fields.Keys)
                    lst_Fields.Add(new KeyValuePair<string, string>(str_Key, str_Key));
            }
            else
            {
                HashSet<string> set_Aliases = new HashSet<string>();
                foreach (KeyValuePair<string, string> obj_Select in obj_Node.Select)
                    if (set_Aliases.Add(obj_Select.Value))
                        lst_Fields.Add(obj_Select);
            }
            foreach (KeyValuePair<string, string> obj_Field in lst_Fields)
            {
                string str_Value;
                string str_Element = obj_Field.Value;
                // The file field ACTUALFILE is written as the FILESYSTEM element of the entity's file.
                if (string.Equals(obj_Field.Key, "ACTUALFILE", StringComparison.OrdinalIgnoreCase) && !dic_Fields.ContainsKey("ACTUALFILE"))
                {
                    str_Element = "FILESYSTEM";
                    dic_Fields.TryGetValue(str_Element, out str_Value);
                }
                else
                    dic_Fields.TryGetValue(obj_Field.Key, out str_Value);
                sb_Out.Append('<').Append(str_Element).Append('>');
                sb_Out.Append(IsXml(str_Value) ? str_Value : SecurityElement.Escape(str_Value ?? ""));
                sb_Out.Append("</").Append(str_Element).Append('>');
            }
            // A relationship that reaches no entity is left out, as the platform's search does (src tests for the
            // element, e.g. SECTION/SECTION_SUBSECTION, to tell whether a section has sub-sections).
            foreach (QueryNode obj_Child in obj_Node.Children)
            {
                List<KeyValuePair<string, ulong>> lst_Related = Apply(obj_Child, Navigate(obj_Entity.Key, obj_Entity.Value, obj_Child.Relationship));
                if (lst_Related.Count == 0)
                    continue;
                sb_Out.Append('<').Append(obj_Child.Relationship).Append('>');
                foreach (KeyValuePair<string, ulong> obj_Related in lst_Related)
                    WriteEntity(sb_Out, obj_Child, obj_Related);
                sb_Out.Append("</").Append(obj_Child.Relationship).Append('>');
            }
            sb_Out.Append("</").Append(obj_Entity.Key).Append('>');
        }

        private static bool IsXml(string str_Value)
        {
            if (string.IsNullOrEmpty(str_Value) || str_Value.TrimStart()[0] != '<')
                return false;
            try
            {
                XmlDocument obj_Doc = new XmlDocument();
                obj_Doc.LoadXml("<R>" + str_Value + "</R>");
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        #endregion Search

        #region DAM rules

        /// <summary>
        /// Creates a DAM object with the defaults the platform gives it and the relationships its fields name:
        /// PARENTSECTIONID (SECTION_SUBSECTION), VAULTID (SECTION_VAULT, VAULT_ROOTSECTION), SECTIONID
        /// (SECTION_DIGITALASSET, SECTION_COLLECTION), FILEPATH (the asset's first content revision and its original,
        /// preview and thumbnail renditions, copied into the file area). Sets {TYPE}ID in the fields; null or an error.
        /// </summary>
        public string CreateEntity(string Type, Dictionary<string, string> Fields, string UserID)
        {
            lock (this)
            {
                string str_Value;
                ulong ul_Parent = 0, ul_Vault = 0, ul_Section = 0;
                if (Fields.TryGetValue("PARENTSECTIONID", out str_Value) && str_Value.Length > 0
                    && (!ulong.TryParse(str_Value, out ul_Parent) || Get("SECTION", ul_Parent) == null))
                    return "Section " + str_Value + " does not exist.";
                if (Fields.TryGetValue("VAULTID", out str_Value) && str_Value.Length > 0
                    && (!ulong.TryParse(str_Value, out ul_Vault) || Get("VAULT", ul_Vault) == null))
                    return "Vault " + str_Value + " does not exist.";
                if (Type != "SECTION" && Fields.TryGetValue("SECTIONID", out str_Value)
                    && (!ulong.TryParse(str_Value, out ul_Section) || Get("SECTION", ul_Section) == null))
                    return "Section " + str_Value + " does not exist.";
                string str_FilePath = Fields.TryGetValue("FILEPATH", out str_Value) ? str_Value : null;
                if (str_FilePath != null && !File.Exists(str_FilePath))
                    return "File " + str_FilePath + " does not exist.";
                Dictionary<string, string> dic_Entity = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (KeyValuePair<string, string> obj_Field in Fields)
                    if (obj_Field.Key != "PARENTSECTIONID" && obj_Field.Key != "FILEPATH" && !(obj_Field.Key == "VAULTID" && Type == "SECTION")
                        && !(obj_Field.Key == "SECTIONID" && Type != "SECTION"))
                        dic_Entity[obj_Field.Key] = obj_Field.Value;
                dic_Entity["MARKEDASDELETED"] = "0";
                dic_Entity["CREATEDBY"] = UserID ?? "";
                dic_Entity["CREATEDON"] = DateTime.Now.ToString("s");
                if (Type == "DIGITALASSET")
                {
                    foreach (string str_Flag in new string[] { "ISLOCKED", "ISFROZEN", "ASSETEXPIRED", "DOWNLOADCOUNT" })
                        if (!dic_Entity.ContainsKey(str_Flag))
                            dic_Entity[str_Flag] = "0";
                    if (str_FilePath != null && !dic_Entity.ContainsKey("FILEFORMAT"))
                        dic_Entity["FILEFORMAT"] = Path.GetExtension(str_FilePath).TrimStart('.').ToUpperInvariant();
                }
                if (Type == "SECTION")
                {
                    string str_Name = dic_Entity.TryGetValue("NAME", out str_Value) ? str_Value : "";
                    dic_Entity["PATH"] = ul_Parent == 0 ? str_Name : Get("SECTION", ul_Parent)["PATH"] + "\\" + str_Name;
                    if (!dic_Entity.ContainsKey("SORTORDER"))
                    {
                        // After the last of its siblings: the sub-sections of its parent, or the sections at the top.
                        int i_Siblings = 0;
                        if (ul_Parent != 0)
                            i_Siblings = Children("SECTION_SUBSECTION", ul_Parent).Count;
                        else
                            foreach (ulong ul_Other in Find("SECTION", null, null))
                                if (Parents("SECTION_SUBSECTION", ul_Other).Count == 0)
                                    i_Siblings++;
                        dic_Entity["SORTORDER"] = (i_Siblings + 1).ToString();
                    }
                }
                ulong ul_Id = Create(Type, dic_Entity);
                Fields[Type + "ID"] = ul_Id.ToString();
                if (Type == "SECTION")
                {
                    if (ul_Parent != 0)
                    {
                        Relate("SECTION_SUBSECTION", "SECTION", ul_Parent, "SECTION", ul_Id);
                        if (ul_Vault == 0)
                            ul_Vault = FirstOf(Children("SECTION_VAULT", ul_Parent));
                    }
                    else if (ul_Vault != 0)
                        Relate("VAULT_ROOTSECTION", "VAULT", ul_Vault, "SECTION", ul_Id);
                    if (ul_Vault != 0)
                        Relate("SECTION_VAULT", "SECTION", ul_Id, "VAULT", ul_Vault);
                }
                if (ul_Section != 0)
                    Relate("SECTION_" + Type, "SECTION", ul_Section, Type, ul_Id);
                if (Type == "DIGITALASSET" && str_FilePath != null)
                    AddContentRevision(ul_Id, str_FilePath, UserID);
                return null;
            }
        }

        /// <summary>
        /// Adds a content revision holding the file to an asset, with its original, preview and thumbnail renditions
        /// (copies of the file: the renderer is not part of this store), and makes it the current revision.
        /// </summary>
        public ulong AddContentRevision(ulong AssetID, string FilePath, string UserID)
        {
            lock (this)
            {
                int i_Version = Children("DIGITALASSET_CONTENTREVISION", AssetID).Count + 1;
                ulong ul_Revision = Create("CONTENTREVISION", new Dictionary<string, string>
                {
                    { "VERSIONNUMBER", i_Version.ToString() },
                    { "CREATEDBY", UserID ?? "" },
                    { "CREATEDON", DateTime.Now.ToString("s") }
                });
                Relate("DIGITALASSET_CONTENTREVISION", "DIGITALASSET", AssetID, "CONTENTREVISION", ul_Revision);
                Unrelate("DIGITALASSET_CURRENTREVISION", AssetID, null);
                Relate("DIGITALASSET_CURRENTREVISION", "DIGITALASSET", AssetID, "CONTENTREVISION", ul_Revision);
                foreach (string str_Kind in new string[] { "ORIGINAL", "PREVIEW", "THUMBNAIL" })
                {
                    ulong ul_Rendition = AddRendition(ul_Revision, str_Kind, FilePath);
                    Unrelate("DIGITALASSET_CURRENT" + str_Kind + "RENDITION", AssetID, null);
                    Relate("DIGITALASSET_CURRENT" + str_Kind + "RENDITION", "DIGITALASSET", AssetID, "ASSETRENDITION", ul_Rendition);
                }
                return ul_Revision;
            }
        }

        /// <summary>Copies a file into the file area as a rendition of a content revision.</summary>
        public ulong AddRendition(ulong RevisionID, string Kind, string FilePath)
        {
            lock (this)
            {
                string str_Name = Path.GetFileName(FilePath);
                ulong ul_Rendition = Create("ASSETRENDITION", new Dictionary<string, string>
                {
                    { "NAME", str_Name },
                    { "RENDITIONTYPE", Kind.Substring(0, 1) + Kind.Substring(1).ToLowerInvariant() },
                    { "FILEFORMAT", Path.GetExtension(FilePath).TrimStart('.').ToUpperInvariant() },
                    { "FILESIZE", new FileInfo(FilePath).Length.ToString() }
                });
                string str_Stored = FileArea + ul_Rendition + "/" + str_Name;
                Directory.CreateDirectory(Path.GetDirectoryName(str_Stored));
                File.Copy(FilePath, str_Stored, true);
                Update("ASSETRENDITION", ul_Rendition, new Dictionary<string, string>
                {
                    { "FILEPATH", str_Stored },
                    { "FILESYSTEM", "<FILE><OBJECTID>" + ul_Rendition + "</OBJECTID><PATH>" + SecurityElement.Escape(str_Stored) + "</PATH><NAME>" + SecurityElement.Escape(str_Name) + "</NAME><ONMEDIASERVER>false</ONMEDIASERVER></FILE>" }
                });
                Relate("CONTENTREVISION_RENDITION", "CONTENTREVISION", RevisionID, "ASSETRENDITION", ul_Rendition);
                return ul_Rendition;
            }
        }

        /// <summary>Sets fields on a DAM object; a new NAME of a section renews its PATH and its sub-sections'.</summary>
        public string UpdateEntity(string Type, ulong ID, Dictionary<string, string> Fields, string UserID)
        {
            lock (this)
            {
                Fields.Remove("PATH");
                Fields["MODIFIEDBY"] = UserID ?? "";
                Fields["MODIFIEDON"] = DateTime.Now.ToString("s");
                Update(Type, ID, Fields);
                if (Type == "SECTION" && Fields.ContainsKey("NAME"))
                    RenewPath(ID);
                return null;
            }
        }

        /// <summary>Recomputes the PATH of a section and of the sections under it.</summary>
        public void RenewPath(ulong SectionID)
        {
            lock (this)
            {
                ulong ul_Parent = FirstOf(Parents("SECTION_SUBSECTION", SectionID));
                Dictionary<string, string> dic_Section = Get("SECTION", SectionID);
                dic_Section["PATH"] = (ul_Parent == 0 ? "" : Get("SECTION", ul_Parent)["PATH"] + "\\") + dic_Section["NAME"];
                foreach (ulong ul_Child in Children("SECTION_SUBSECTION", SectionID))
                    RenewPath(ul_Child);
            }
        }

        /// <summary>Removes a DAM object for good: a section with its sub-sections, assets and collections.</summary>
        public void DeleteTree(string Type, ulong ID)
        {
            lock (this)
            {
                if (Type == "SECTION")
                {
                    foreach (ulong ul_Child in Children("SECTION_SUBSECTION", ID))
                        DeleteTree("SECTION", ul_Child);
                    foreach (ulong ul_Asset in Children("SECTION_DIGITALASSET", ID))
                        DeleteTree("DIGITALASSET", ul_Asset);
                    foreach (ulong ul_Collection in Children("SECTION_COLLECTION", ID))
                        DeleteTree("COLLECTION", ul_Collection);
                }
                Delete(Type, ID);
            }
        }

        private static readonly string[] arr_Rights = { "NONE", "READ", "WRITE", "DELETE", "FULLCONTROL" };

        /// <summary>Rank of an access right: NONE 0 &lt; READ &lt; WRITE &lt; DELETE &lt; FULLCONTROL 4 (unknown: 0).</summary>
        public static int RightRank(string Right)
        {
            return Math.Max(0, Array.IndexOf(arr_Rights, (Right ?? "").Trim().ToUpperInvariant()));
        }

        /// <summary>
        /// The highest right a user holds on a SECTION or DIGITALASSET: FULLCONTROL for a user whose ROLES name
        /// Administrator(s); else from the governing SECURITYPOLICY - the object's own (SECTION_SECURITYPOLICY,
        /// DIGITALASSET_SECURITYPOLICY), else its section's, else the nearest ancestor section's - the highest
        /// ACCESSRIGHT of its ACCESSLIST entries for the user, NONE when it names the user nowhere. Objects that no
        /// policy governs are not secured: FULLCONTROL. Other types are not secured either.
        /// </summary>
        public string AccessRight(string Type, ulong ID, string UserID)
        {
            lock (this)
            {
                ulong ul_User;
                Dictionary<string, string> dic_User = ulong.TryParse(UserID, out ul_User) ? Get("USER", ul_User) : null;
                string str_Roles;
                if (dic_User != null && dic_User.TryGetValue("ROLES", out str_Roles) && IsAdministrator(str_Roles))
                    return "FULLCONTROL";
                ulong ul_Policy = 0;
                if (string.Equals(Type, "DIGITALASSET", StringComparison.OrdinalIgnoreCase))
                {
                    ul_Policy = FirstOf(Children("DIGITALASSET_SECURITYPOLICY", ID));
                    if (ul_Policy == 0)
                    {
                        ID = FirstOf(Parents("SECTION_DIGITALASSET", ID));
                        Type = "SECTION";
                    }
                }
                if (!string.Equals(Type, "SECTION", StringComparison.OrdinalIgnoreCase) && ul_Policy == 0)
                    return "FULLCONTROL";
                HashSet<ulong> set_Seen = new HashSet<ulong>();
                while (ul_Policy == 0 && ID != 0 && set_Seen.Add(ID))
                {
                    foreach (ulong ul_Candidate in Children("SECTION_SECURITYPOLICY", ID))
                        if (ul_Policy == 0 && Get("SECURITYPOLICY", ul_Candidate) != null)
                            ul_Policy = ul_Candidate;
                    ID = FirstOf(Parents("SECTION_SUBSECTION", ID));
                }
                Dictionary<string, string> dic_Policy = ul_Policy == 0 ? null : Get("SECURITYPOLICY", ul_Policy);
                if (dic_Policy == null)
                    return "FULLCONTROL";
                string str_List;
                int i_Rank = 0;
                if (dic_Policy.TryGetValue("ACCESSLIST", out str_List) && !string.IsNullOrEmpty(str_List))
                {
                    XmlDocument obj_List = new XmlDocument();
                    obj_List.LoadXml("<ACCESSLIST>" + str_List + "</ACCESSLIST>");
                    foreach (XmlNode obj_Access in obj_List.SelectNodes("//ACCESS"))
                        if (Text(obj_Access, "USERID") == ul_User.ToString() && dic_User != null)
                            i_Rank = Math.Max(i_Rank, RightRank(Text(obj_Access, "ACCESSRIGHT")));
                }
                return arr_Rights[i_Rank];
            }
        }

        /// <summary>Whether a comma list of roles names Administrator or Administrators, ignoring case.</summary>
        private static bool IsAdministrator(string str_Roles)
        {
            foreach (string str_Role in str_Roles.Split(','))
                if (str_Role.Trim().TrimEnd('s', 'S').Equals("Administrator", StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        #endregion DAM rules

        #region Files

        /// <summary>
        /// Fills each FILE of the XML (found by OBJECTID, the id of an ASSETRENDITION) with PATH, NAME and
        /// ONMEDIASERVER. Null on success, else error XML.
        /// </summary>
        public string ResolveFiles(ref string FileSystemXml)
        {
            XmlDocument obj_Doc = new XmlDocument();
            obj_Doc.LoadXml(FileSystemXml);
            foreach (XmlElement obj_File in obj_Doc.SelectNodes("//FILE"))
            {
                ulong ul_Id;
                XmlNode obj_ObjectID = obj_File.SelectSingleNode("OBJECTID");
                if (obj_ObjectID == null || !ulong.TryParse(obj_ObjectID.InnerText.Trim(), out ul_Id))
                    continue;
                Dictionary<string, string> dic_Rendition = Get("ASSETRENDITION", ul_Id);
                if (dic_Rendition == null)
                    return Welbeza.Solutions.ALSolutionCommon.PrepareErrorXML("FILENOTFOUND", "No file for object " + ul_Id);
                SetChild(obj_File, "PATH", dic_Rendition.ContainsKey("FILEPATH") ? dic_Rendition["FILEPATH"] : "");
                SetChild(obj_File, "NAME", dic_Rendition.ContainsKey("NAME") ? dic_Rendition["NAME"] : "");
                SetChild(obj_File, "ONMEDIASERVER", "false");
            }
            FileSystemXml = obj_Doc.OuterXml;
            return null;
        }

        private static void SetChild(XmlElement obj_Parent, string str_Name, string str_Value)
        {
            XmlNode obj_Child = obj_Parent.SelectSingleNode(str_Name) ?? obj_Parent.AppendChild(obj_Parent.OwnerDocument.CreateElement(str_Name));
            obj_Child.InnerText = str_Value;
        }

        #endregion Files
    }
}
