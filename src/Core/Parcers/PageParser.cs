using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Markup;
using System.Xml;
using FenraLia;
using FenraLia.Constants;
using FenraLia.Core.Tools;
using FenraLia.RuntimeInfo;
using FenraLia.Utils;

namespace FenraLia.Core.Parcers
{
	/// <summary>
	/// Drives the wizard from one XML definition. It tracks the current Page node, the page control
	/// built for it, and the IDs of loaded pages in visit order.
	/// </summary>
	public class PageParser
	{
		private XmlNode currentElement;

		private FrameworkElement startPage = new FrameworkElement();

		private FrameworkElement currentPage = new FrameworkElement();

		private readonly XmlDocument document = new XmlDocument();

		private readonly List<string> idSequence = new List<string>();

		public bool IsStart
		{
			get
			{
				return Parser.HasAttribute(this.currentElement, "State", "start");
			}
		}

		public bool IsFinish
		{
			get
			{
				return Parser.HasAttribute(this.currentElement, "State", "finish");
			}
		}

		public string NextCaption
		{
			get
			{
				if (!Parser.HasAttribute(this.currentElement, "NextCaption"))
				{
					return null;
				}
				// The Resource attribute takes precedence over the literal caption, but only when
				// a NextCaption attribute is present.
				return (!Parser.HasAttribute(this.currentElement, "Resource") ? this.currentElement.Attributes["NextCaption"].Value : ResourcesUtil.GetResourceValue(this.currentElement.Attributes["Resource"].Value));
			}
		}

		public PageParser(string xmlFile)
		{
			// A null resolver keeps the loader from fetching external DTDs or entities referenced
			// by the XML.
			this.document.XmlResolver = null;
			// The argument is either a path to an existing file or the XML text itself. If loading
			// fails, the error is reported and the document stays empty.
			if (!string.IsNullOrEmpty(xmlFile))
			{
				try
				{
					if (File.Exists(xmlFile))
					{
						this.document.Load(Path.GetFullPath(xmlFile));
					}
					else
					{
						this.document.LoadXml(xmlFile);
					}
				}
				catch (Exception exc)
				{
					RuntimeExceptions.RaiseException(this, exc);
				}
			}
		}

		/// <summary>
		/// Uses the same path-or-XML rule as the constructor. It substitutes ${Name} placeholders
		/// in the found value once, from the raw Value attributes.
		/// </summary>
		public static object GetParameter(string config, string paramName)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			if (File.Exists(config))
			{
				xmlDocument.Load(Path.GetFullPath(config));
			}
			else
			{
				xmlDocument.LoadXml(config);
			}
			return PageParser.ReplaceParameter(xmlDocument, PageParser.GetParameter(xmlDocument, paramName));
		}

		/// <summary>
		/// Precedence runs from the Value attribute, to a non-empty localized resource, to a File
		/// type. Because the file step comes last, a localized value is also treated as a path. For
		/// example, with the executable at C:\App\setup.exe and a value of data\a.xml, the result
		/// is C:\App\data\a.xml.
		/// </summary>
		private static string GetLocalizedParamValue(XmlNode node)
		{
			string text = string.Empty;
			if (Parser.HasAttribute(node, PublicConstants.Value))
			{
				text = node.Attributes[PublicConstants.Value].Value;
				if (Parser.HasAttribute(node, PublicConstants.LocalResourceKey) && Tools.Functions.Checkers.NotNullOrEmpty(node.Attributes[PublicConstants.LocalResourceKey].Value))
				{
					string resourceValue = ResourcesUtil.GetResourceValue(node.Attributes[PublicConstants.LocalResourceKey].Value);
					if (!string.IsNullOrEmpty(resourceValue))
					{
						text = resourceValue;
					}
				}
				if (Parser.HasAttribute(node, PublicConstants.Type) && node.Attributes[PublicConstants.Type].Value == PublicConstants.File)
				{
					string fileName = Process.GetCurrentProcess().MainModule.FileName;
					string moduleName = Process.GetCurrentProcess().MainModule.ModuleName;
					text = Path.Combine(fileName.Substring(0, fileName.Length - moduleName.Length), text);
				}
			}
			return text;
		}

		public List<RuntimeParameter> GetParameters()
		{
			List<RuntimeParameter> list = new List<RuntimeParameter>();
			XmlNodeList xmlNodeList = this.document.SelectNodes("//*/Parameters/Param");
			if (xmlNodeList != null)
			{
				list.AddRange(from node in xmlNodeList.Cast<XmlNode>()
					where Parser.HasAttributes(node, new string[]
					{
						PublicConstants.Name,
						PublicConstants.Value
					})
					let nameAttr = node.Attributes[PublicConstants.Name].Value
					let valueAttr = PageParser.GetLocalizedParamValue(node)
					let description = Parser.HasAttribute(node, PublicConstants.Description) ? node.Attributes[PublicConstants.Description].Value : null
					let isCommandLineParameter = (Parser.HasAttribute(node, PublicConstants.IsCommandLineParameter) ? (node.Attributes[PublicConstants.IsCommandLineParameter].Value.ToLower() == bool.TrueString.ToLower()) : false)
					where !string.IsNullOrEmpty(nameAttr) || !string.IsNullOrEmpty(valueAttr)
					select new RuntimeParameter(nameAttr, valueAttr, description, isCommandLineParameter));
			}
			// Plain Params are resolved before ParamObjects are read, so a Hashtable object can
			// use their resolved values as keys.
			list = PageParser.ReplaceParameters(list);
			XmlNodeList xmlNodeList2 = this.document.SelectNodes("//*/Parameters/ParamObject");
			if (xmlNodeList2 != null)
			{
				foreach (object obj in xmlNodeList2)
				{
					XmlNode xmlNode = (XmlNode)obj;
					// The first invalid ParamObject ends the loop, so no later ParamObject is
					// read.
					if (!Parser.HasAttribute(xmlNode, "Name") || string.IsNullOrEmpty(xmlNode.Attributes["Name"].Value) || (!Parser.HasAttribute(xmlNode, "Value") && !xmlNode.HasChildNodes))
					{
						break;
					}
					string text = xmlNode.Attributes["Name"].Value;
					if (Parser.HasAttribute(xmlNode, "Value"))
					{
						list.Add(new RuntimeParameter(text, xmlNode.Attributes["Value"].Value));
					}
					else
					{
						try
						{
							StringReader input = new StringReader(xmlNode.FirstChild.InnerXml);
							object obj2 = XamlReader.Load(XmlReader.Create(input));
							if (obj2 is Hashtable)
							{
								// A XAML Hashtable is re-keyed by parameter values and then turned
								// into a dictionary.
								obj2 = PageParser.GetDictionary(PageParser.FillTable(obj2 as Hashtable, list));
							}
							if (obj2 != null)
							{
								list.Add(new RuntimeParameter(text, obj2));
							}
						}
						catch (Exception exc)
						{
							RuntimeExceptions.RaiseException(this, exc);
						}
					}
				}
			}
			return list;
		}

		private static Dictionary<object, object> GetDictionary(Hashtable table)
		{
			Dictionary<object, object> dictionary = new Dictionary<object, object>();
			if (table != null)
			{
				foreach (object obj in table)
				{
					DictionaryEntry dictionaryEntry = (DictionaryEntry)obj;
					dictionary.Add(dictionaryEntry.Key, dictionaryEntry.Value);
				}
			}
			// Entries are ordered descending by the string form of each key.
			return (from x in dictionary
				orderby x.Key.ToString() descending
				select x).ToDictionary((KeyValuePair<object, object> x) => x.Key, (KeyValuePair<object, object> x) => x.Value);
		}

		/// <summary>
		/// Each key that names a parameter, compared case-insensitively, is replaced by that
		/// parameter's value. For example, a key SiteName with SiteName=Default becomes Default.
		/// Keys that match no parameter are kept as they are.
		/// </summary>
		private static Hashtable FillTable(Hashtable table, List<RuntimeParameter> parameters)
		{
			Hashtable hashtable = new Hashtable();
			foreach (object obj in table)
			{
				DictionaryEntry entry = (DictionaryEntry)obj;
				RuntimeParameter runtimeParameter = parameters.FirstOrDefault((RuntimeParameter x) => x.Key.ToLower() == entry.Key.ToString().ToLower());
				hashtable.Add((hashtable.ContainsKey(entry.Key) || runtimeParameter == null) ? entry.Key : runtimeParameter.Value, entry.Value);
			}
			return hashtable;
		}

		public FrameworkElement FindStartPage()
		{
			// The State value is matched case-sensitively here. Only the first start page is used.
			// If there is none, the initial empty element is returned.
			XmlNodeList xmlNodeList = this.document.SelectNodes("//*/Page[@State='Start']");
			if (xmlNodeList != null && xmlNodeList.Count > 0)
			{
				this.LoadPage(xmlNodeList[0].Attributes["ID"].Value);
				this.startPage = this.currentPage;
				this.currentElement = xmlNodeList[0];
			}
			return this.startPage;
		}

		public FrameworkElement GetNextPage()
		{
			// The next page ID is read before the actions run. The page changes only if every
			// applicable action succeeds. Otherwise the same page is returned.
			if (this.currentElement != null)
			{
				string nextPageName = this.GetNextPageName(this.currentElement);
				if (this.PerformActions(this.currentElement) && !string.IsNullOrEmpty(nextPageName))
				{
					this.LoadPage(nextPageName);
				}
			}
			return this.currentPage;
		}

		public void GoForward(FrameworkElement page)
		{
			if (page != null)
			{
				this.currentPage = page;
				if (this.idSequence.Count >= 1)
				{
					// The element is taken from the last recorded ID, so a GoBack must be followed
					// by GoForward before currentElement matches the shown page.
					this.currentElement = this.FindPage(this.idSequence[this.idSequence.Count - 1]);
				}
			}
		}

		public void GoBack()
		{
			// The first recorded page is never removed.
			if (this.idSequence.Count > 1)
			{
				this.idSequence.RemoveAt(this.idSequence.Count - 1);
			}
		}

		private XmlNode FindPage(string ID)
		{
			if (!string.IsNullOrEmpty(ID))
			{
				XmlNodeList xmlNodeList = this.document.SelectNodes("//*/Page[@ID='" + ID + "']");
				// A duplicated ID yields null, the same as a missing one.
				if (xmlNodeList != null && xmlNodeList.Count == 1)
				{
					return xmlNodeList[0];
				}
			}
			return null;
		}

		private string GetCondition(XmlNode node, string nodeName)
		{
			if (node == null || string.IsNullOrEmpty(nodeName))
			{
				return string.Empty;
			}
			// For a nodeName of Page, this reads the Page.Condition children of the node.
			XmlNodeList xmlNodeList = node.SelectNodes("./" + nodeName + ".Condition");
			if (xmlNodeList == null)
			{
				return null;
			}
			List<string> list = new List<string>();
			foreach (object obj in xmlNodeList)
			{
				XmlElement xmlElement = (XmlElement)obj;
				if (Parser.HasChildNode(xmlElement, "Condition.Set"))
				{
					XmlNode xmlNode = xmlElement.SelectSingleNode("./Condition.Set");
					if (xmlNode != null)
					{
						// A Condition.Set returns at once and ignores all other conditions on the
						// node.
						return PageParser.GetConditionSetValue(xmlNode);
					}
				}
				if (Parser.HasChildNode(xmlElement, "Condition.Value"))
				{
					list.Add(PageParser.ConditionValue(xmlElement));
				}
				if (Parser.HasChildNode(xmlElement, "Condition.Assembly"))
				{
					list.Add(this.ConditionMethodValue(xmlElement));
				}
			}
			return PageParser.AnalizeConditionResult(list);
		}

		/// <summary>
		/// An empty list gives False and a single entry is returned as is. When every entry is a
		/// boolean they are ANDed, so True and False gives False. Otherwise the entries are
		/// concatenated.
		/// </summary>
		private static string AnalizeConditionResult(List<string> conditions)
		{
			if (conditions == null || conditions.Count == 0)
			{
				return bool.FalseString;
			}
			if (conditions.Count == 1)
			{
				return conditions[0];
			}
			if (conditions.TrueForAll((string value) =>
			{
				bool b;
				return bool.TryParse(value, out b);
			}))
			{
				string falseValue = conditions.Find((string value) => !bool.Parse(value));
				return !string.IsNullOrEmpty(falseValue) ? bool.FalseString : bool.TrueString;
			}
			return string.Join(string.Empty, conditions.ToArray());
		}

		private string ConditionMethodValue(XmlNode condition)
		{
			if (condition != null)
			{
				Dictionary<object, object> dictionary = new Dictionary<object, object>();
				string[] array = new string[]
				{
					"Assembly",
					"Type",
					"Property",
					"Method"
				};
				foreach (string text in array)
				{
					XmlNode xmlNode;
					// The element form Condition.X is preferred over an X attribute.
					xmlNode = (condition.SelectSingleNode("./Condition." + text) ?? condition.SelectSingleNode("./@" + text));
					if (text == "Method" && xmlNode != null)
					{
						XmlNode xmlNode2 = condition.SelectSingleNode("./Condition." + text + "/Method.Name") ?? condition.SelectSingleNode("./Condition." + text + "/@Name");
						dictionary.Add(text, (xmlNode2 != null) ? xmlNode2.InnerText.Trim() : null);
						if (xmlNode2 != null)
						{
							XmlNodeList xmlNodeList = condition.SelectNodes("./Condition." + text + "/Method.Param");
							if (xmlNodeList != null && xmlNodeList.Count > 0)
							{
								List<string> list = new List<string>();
								for (int j = 0; j < xmlNodeList.Count; j++)
								{
									list.Add(xmlNodeList.Item(j).InnerText.Trim());
								}
								dictionary.Add("Params", list.ToArray());
							}
						}
					}
					else
					{
						dictionary.Add(text, (xmlNode != null) ? xmlNode.InnerText : null);
					}
				}
				if (dictionary.Count > 0 && dictionary.ContainsKey("Assembly") && dictionary.ContainsKey("Type"))
				{
					string assembly = dictionary["Assembly"].ToString();
					string type = dictionary["Type"].ToString();
					// Property takes precedence over Method when both are present.
					if (dictionary.ContainsKey("Property") && dictionary["Property"] != null)
					{
						string property = dictionary["Property"].ToString();
						return PageParser.GetProperty(assembly, type, property).ToString();
					}
					if (dictionary.ContainsKey("Method") && dictionary["Method"] != null)
					{
						string methodName = dictionary["Method"].ToString();
						return dictionary.ContainsKey("Params") ? PageParser.GetMethodResult(this.document, assembly, type, methodName, dictionary["Params"] as string[]).ToString() : PageParser.GetMethodResult(this.document, assembly, type, methodName, new string[0]).ToString();
					}
				}
			}
			return string.Empty;
		}

		private static string ConditionValue(XmlNode condition)
		{
			if (condition != null && condition.HasChildNodes)
			{
				XmlNode xmlNode;
				xmlNode = (condition.SelectSingleNode("./Condition.Value") ?? condition.SelectSingleNode("./@Value"));
				if (xmlNode != null)
				{
					return PageParser.GetConditionValue(xmlNode.InnerText).ToString();
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// The first Set whose Condition evaluates to true supplies the value. If none does, the
		/// result is empty.
		/// </summary>
		private static string GetConditionSetValue(XmlNode conditionSet)
		{
			string result = string.Empty;
			if (conditionSet == null || conditionSet.ChildNodes.Count == 0)
			{
				return result;
			}
			XmlNodeList xmlNodeList = conditionSet.SelectNodes("./Set");
			if (xmlNodeList == null)
			{
				return result;
			}
			foreach (object obj in xmlNodeList)
			{
				XmlElement xmlElement = (XmlElement)obj;
				if (xmlElement.HasAttribute("Value") && xmlElement.HasAttribute("Condition"))
				{
					string attribute = xmlElement.GetAttribute("Condition");
					if (!string.IsNullOrEmpty(attribute))
					{
						bool conditionValue = PageParser.GetConditionValue(attribute);
						if (conditionValue)
						{
							return xmlElement.GetAttribute("Value");
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Without ]AND[ the terms are ORed and the first true term returns true. With ]AND[ the
		/// first false term returns false. No terms gives false for OR and true for AND.
		/// </summary>
		private static bool GetConditionValue(string value)
		{
			bool flag = PageParser.GetMatches(value, "\\]AND\\[").Count == 0;
			// Terms must look like [Name=Value] or [Name!=Value] with only word characters, so
			// values containing spaces, dots or dashes are not recognised.
			List<string> matches = PageParser.GetMatches(value, "\\[\\w*\\!?=\\w*\\]");
			if (matches != null && matches.Count > 0)
			{
				foreach (string text in matches)
				{
					bool condResult = PageParser.GetCondResult(text);
					if (flag && condResult)
					{
						return true;
					}
					if (!flag && !condResult)
					{
						return false;
					}
				}
			}
			return !flag;
		}

		/// <summary>
		/// The term is split on != when present and on = otherwise, and it must produce exactly two
		/// parts. The comparison ignores case, and XOR with the != flag inverts it. For example,
		/// [Mode=full] with Mode set to Full is true. An empty parameter value makes != true and =
		/// false.
		/// </summary>
		private static bool GetCondResult(string value)
		{
			string text = "=";
			string text2 = "!=";
			string text3 = value.Trim(new char[]
			{
				'[',
				']'
			});
			bool flag = text3.Contains(text2);
			string[] array;
			if (!flag)
			{
				string text4 = text3;
				string[] array2 = new string[1];
				array2[0] = text;
				array = text4.Split(array2, StringSplitOptions.None);
			}
			else
			{
				string text5 = text3;
				string[] array3 = new string[1];
				array3[0] = text2;
				array = text5.Split(array3, StringSplitOptions.None);
			}
			string[] array4 = array;
			if (array4.Length != 2)
			{
				return false;
			}
			string parameter = RuntimeParameters.GetStringParameter(array4[0]);
			if (!string.IsNullOrEmpty(parameter))
			{
				bool flag2 = string.Compare(parameter, array4[1], true) == 0;
				return flag2 != flag;
			}
			return flag;
		}

		private static List<string> GetMatches(string text, string pattern)
		{
			MatchCollection matchCollection = Regex.Matches(text, pattern);
			List<string> list = new List<string>();
			foreach (object obj in matchCollection)
			{
				Match match = (Match)obj;
				list.Add(match.ToString());
			}
			return list;
		}

		private static object GetMethodResult(XmlDocument doc, string assembly, string type, string methodName, params string[] p)
		{
			object result = null;
			object obj = Parser.CreateInstance(assembly, type);
			if (obj != null)
			{
				List<Type> list = new List<Type>();
				if (p != null && p.Length > 0)
				{
					// All arguments are strings after substitution, so the method must have
					// exactly that many string parameters.
					string[] array = PageParser.ReplaceParameters(doc, p);
					int i = 0;
					while (i < array.Length)
					{
						string value = array[i];
						list.Add(value.GetType());
						i++;
					}
				}
				MethodInfo method = obj.GetType().GetMethod(methodName, list.ToArray<Type>());
				if (method != null)
				{
					result = method.Invoke(obj, PageParser.ReplaceParameters(doc, p));
				}
			}
			return result;
		}

		private static object GetProperty(string assembly, string type, string property)
		{
			object result = null;
			object obj = Parser.CreateInstance(assembly, type);
			if (obj != null)
			{
				PropertyInfo property2 = obj.GetType().GetProperty(property);
				if (property2 != null)
				{
					result = property2.GetValue(obj, null);
				}
			}
			return result;
		}

		private static string GetParameter(XmlDocument doc, string paramName)
		{
			if (doc != null)
			{
				XmlNode xmlNode = doc.SelectSingleNode("//*/Parameters/Param[@Name='" + paramName + "']");
				if (xmlNode != null && Parser.HasAttribute(xmlNode, "Value"))
				{
					return xmlNode.Attributes["Value"].Value;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// The parameter objects are changed in place, and the returned list holds the same
		/// objects. Entries are resolved in order, so for A=x and B=${A}/y, B becomes x/y.
		/// Placeholders with no matching key stay unchanged.
		/// </summary>
		private static List<RuntimeParameter> ReplaceParameters(IEnumerable<RuntimeParameter> table)
		{
			List<RuntimeParameter> list = new List<RuntimeParameter>(table);
			using (IEnumerator<RuntimeParameter> enumerator = table.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					RuntimeParameter runtimeParameter = enumerator.Current;
					string text = runtimeParameter.Value.ToString();
					MatchCollection matchCollection = Regex.Matches(text, "\\${\\w*}");
					if (matchCollection.Count > 0)
					{
						IEnumerator enumerator2 = matchCollection.GetEnumerator();
						while (enumerator2.MoveNext())
						{
							if (enumerator2.Current == null)
							{
								continue;
							}
							string replaceKey = enumerator2.Current.ToString().TrimStart(new char[]
							{
								'$',
								'{'
							}).TrimEnd(new char[]
							{
								'}'
							});
							RuntimeParameter runtimeParameter2 = table.FirstOrDefault((RuntimeParameter x) => x.Key.ToLower() == replaceKey.ToLower());
							if (runtimeParameter2 != null)
							{
								text = text.Replace(enumerator2.Current.ToString(), runtimeParameter2.Value.ToString());
							}
						}
					}
					runtimeParameter.Value = text;
				}
			}
			return list;
		}

		/// <summary>
		/// Values come from the raw Value attributes, so localization and File paths are not
		/// applied.
		/// </summary>
		private static string ReplaceParameter(XmlDocument doc, string value)
		{
			string result = value;
			MatchCollection matchCollection = Regex.Matches(value, "\\${\\w*}");
			if (matchCollection.Count > 0)
			{
				IEnumerator enumerator = matchCollection.GetEnumerator();
				while (enumerator.MoveNext())
				{
					object obj = enumerator.Current;
					string replaceKey = obj.ToString().TrimStart(new char[]
					{
						'$',
						'{'
					}).TrimEnd(new char[]
					{
						'}'
					});
					XmlNode xmlNode = doc.SelectSingleNode("//*/Parameters/Param[@Name='" + replaceKey + "']");
					if (xmlNode != null && Parser.HasAttribute(xmlNode, "Value"))
					{
						result = result.Replace(enumerator.Current.ToString(), xmlNode.Attributes["Value"].Value);
					}
				}
			}
			return result;
		}

		private static string[] ReplaceParameters(XmlDocument doc, string[] values)
		{
			List<string> list = new List<string>();
			foreach (string value in values)
			{
				list.Add(PageParser.ReplaceParameter(doc, value));
			}
			return list.ToArray();
		}

		private void LoadPage(string pageID)
		{
			if (!string.IsNullOrEmpty(pageID))
			{
				XmlNode xmlNode = this.FindPage(pageID);
				if (xmlNode != null)
				{
					string text = Parser.HasAttribute(xmlNode, "Assembly") ? xmlNode.Attributes["Assembly"].Value.Trim() : string.Empty;
					string text2 = Parser.HasAttribute(xmlNode, "PageType") ? xmlNode.Attributes["PageType"].Value.Trim() : string.Empty;
					// A page lacking Assembly or PageType leaves the current page, element and ID
					// sequence unchanged.
					if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(text2))
					{
						this.currentPage = (Parser.CreateInstance(text, text2) as FrameworkElement);
						this.currentElement = xmlNode;
						this.idSequence.Add(pageID);
					}
				}
			}
		}

		private string GetNextPageName(XmlNode currentPageNode)
		{
			if (currentPageNode != null)
			{
				// A NextPage attribute wins over NextPage children. A single child is taken
				// without checking its condition. With several children, the first one whose
				// Condition matches the page condition is chosen, and null means no match.
				if (Parser.HasAttribute(currentPageNode, "NextPage"))
				{
					return currentPageNode.Attributes["NextPage"].Value.Trim();
				}
				XmlNodeList xmlNodeList = currentPageNode.SelectNodes("./NextPage");
				if (xmlNodeList != null)
				{
					if (xmlNodeList.Count == 1)
					{
						return xmlNodeList[0].Attributes["ID"].Value.Trim();
					}
					string currentPageCondition = this.GetCondition(currentPageNode, "Page");
					return (from node in xmlNodeList.Cast<XmlNode>()
						where Parser.HasAttributes(node, new string[]
						{
							"Condition",
							"ID"
						}) && PageParser.CompareConditions(node.Attributes["Condition"].Value.Trim(), currentPageCondition)
						select node.Attributes["ID"].Value.Trim()).FirstOrDefault<string>();
				}
			}
			return null;
		}

		private static bool CompareConditions(string nodeCondition, string compCondition)
		{
			// Both values are |-separated lists, compared case-insensitively. Every segment of the
			// page condition must be among the node's, so a node with fewer segments never matches.
			List<string> list = new List<string>(nodeCondition.Split(new char[]
			{
				'|'
			}));
			List<string> list2 = new List<string>(compCondition.Split(new char[]
			{
				'|'
			}));
			if (list.Count < list2.Count)
			{
				return false;
			}
			using (List<string>.Enumerator enumerator = list2.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					string value = enumerator.Current;
					if (list.Count(x => string.Compare(x, value, true) == 0) == 0)
					{
						return false;
					}
				}
			}
			return true;
		}

		private bool PerformActions(XmlNodeList actionsList)
		{
			// Unconditional actions always run, and conditional ones run only when their condition
			// gives True. All stops at the first failing action. A null list counts as success.
			return actionsList == null || actionsList.Cast<XmlNode>().Where((XmlNode node) => !PageParser.HasActionCondition(node) || string.Compare(this.GetCondition(node, "Action"), bool.TrueString, true) == 0).All(new Func<XmlNode, bool>(this.PerformAction));
		}

		private static bool HasActionCondition(XmlNode node)
		{
			if (node == null)
			{
				return false;
			}
			if (Parser.HasAttribute(node, "Condition"))
			{
				return true;
			}
			XmlNodeList xmlNodeList = node.SelectNodes("./Action.Condition");
			return xmlNodeList != null && xmlNodeList.Count > 0;
		}

		private bool PerformAction(XmlNode action)
		{
			bool result = false;
			// When CloseMainWindow is set, the window is hidden before Perform and closed after
			// it.
			bool flag = Parser.HasAttribute(action, "CloseMainWindow") && string.Compare(action.Attributes["CloseMainWindow"].Value, bool.TrueString, true) == 0;
			if (action != null && Parser.HasAttributes(action, new string[]
			{
				"Assembly",
				"ActionType"
			}))
			{
				string value = action.Attributes["Assembly"].Value;
				string value2 = action.Attributes["ActionType"].Value;
				if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(value2))
				{
					object obj = Parser.CreateInstance(value, value2);
					MethodInfo method = obj != null ? obj.GetType().GetMethod("Perform") : null;
					if (method != null)
					{
						// ContinueOnError defaults to true, so a failed action still lets the
						// wizard advance unless it is set to false. A non-boolean value throws.
						bool flag2 = Parser.HasAttribute(action, "ContinueOnError") ? bool.Parse(action.Attributes["ContinueOnError"].Value.Trim()) : true;
						if (flag)
						{
							this.HideWindow(null, new EventArgs());
						}
						// Perform must take no arguments and return a bool.
						bool flag3 = (bool)method.Invoke(obj, null);
						result = (flag3 || flag2);
						RuntimeExceptions.RaiseMessage(null, new string[]
						{
							"ACTION: '" + value2 + (flag3 ? "' completed successfully." : "' failed.")
						});
						if (flag)
						{
							this.CloseWindow(this, new EventArgs());
						}
					}
				}
			}
			return result;
		}

		private bool PerformActions(XmlNode node)
		{
			XmlNodeList actionsList = node.SelectNodes("./Action");
			return this.PerformActions(actionsList);
		}

		public bool PerformCurrentActions()
		{
			return this.PerformActions(this.currentElement);
		}

		public event EventHandler HideWindow;

		public event EventHandler CloseWindow;
	}
}
