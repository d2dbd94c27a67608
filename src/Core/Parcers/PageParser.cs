/*
 * Reads an XML document that declares pages, parameters, conditions and actions, and drives
 * navigation through the pages it describes. The document comes either from a file path or from
 * raw XML text. Page objects are created by reflection from each Page node's Assembly and PageType
 * attributes. The next page is chosen from NextPage attributes or children, matched against
 * evaluated conditions. Actions are reflected types whose Perform method runs before leaving a
 * page. The fields currentElement, currentPage and idSequence hold the navigation state, and
 * FindStartPage must run first, since GetNextPage does nothing while currentElement is null.
 */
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
	public class PageParser
	{
		/// <summary>
		/// XML node of the active page, or null until FindStartPage or LoadPage finds one; the
		/// properties and the action and next-page lookups all read it.
		/// </summary>
		private XmlNode currentElement;

		/// <summary>
		/// Starts as an empty placeholder, so FindStartPage returns a non-null element even when no
		/// start page is declared.
		/// </summary>
		private FrameworkElement startPage = new FrameworkElement();

		private FrameworkElement currentPage = new FrameworkElement();

		private readonly XmlDocument document = new XmlDocument();

		/// <summary>
		/// IDs of the pages loaded so far, in order, with the last entry as the current page;
		/// GoForward reads that entry and GoBack removes it.
		/// </summary>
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
				// Returns null when there is no NextCaption attribute; when a Resource attribute
				// exists, that resource's value is used instead of the NextCaption text.
				if (!Parser.HasAttribute(this.currentElement, "NextCaption"))
				{
					return null;
				}
				return (!Parser.HasAttribute(this.currentElement, "Resource") ? this.currentElement.Attributes["NextCaption"].Value : ResourcesUtil.GetResourceValue(this.currentElement.Attributes["Resource"].Value));
			}
		}

		public PageParser(string xmlFile)
		{
			// Clearing the resolver stops XmlDocument from fetching external DTDs or entities
			// while loading.
			this.document.XmlResolver = null;
			// A null or empty argument leaves the document empty, so later XPath queries find
			// nothing.
			if (!string.IsNullOrEmpty(xmlFile))
			{
				try
				{
					// The same string is treated as a path when such a file exists, and otherwise
					// is parsed as XML text.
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
					// A load failure is reported rather than thrown, which leaves an empty or
					// partly filled document behind.
					RuntimeExceptions.RaiseException(this, exc);
				}
			}
		}

		/// <summary>
		/// Unlike the constructor, this catches nothing, so malformed XML propagates to the caller;
		/// a missing parameter yields an empty string.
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
		/// Result order: the Value attribute, then a non-empty resource found under
		/// LocalResourceKey replaces it, then Type=File prefixes the executable's directory. For
		/// example, with an executable at C:\app\run.exe and the value data\x.xml, the result is
		/// C:\app\data\x.xml. A node without Value yields an empty string.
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
					// Cutting the module name off the full file name leaves the directory,
					// trailing separator included.
					text = Path.Combine(fileName.Substring(0, fileName.Length - moduleName.Length), text);
				}
			}
			return text;
		}

		public List<RuntimeParameter> GetParameters()
		{
			List<RuntimeParameter> list = new List<RuntimeParameter>();
			XmlNodeList paramNodes = this.document.SelectNodes("//*/Parameters/Param");
			if (paramNodes != null)
			{
				// Only Param nodes carrying both Name and Value are considered.
				// IsCommandLineParameter is true only for a case-insensitive "true".
				list.AddRange(from node in paramNodes.Cast<XmlNode>()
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
			// ${name} placeholders are resolved among the collected Param values before any
			// ParamObject is added, so ParamObject values are never substituted.
			list = PageParser.ReplaceParameters(list);
			XmlNodeList paramObjectNodes = this.document.SelectNodes("//*/Parameters/ParamObject");
			if (paramObjectNodes != null)
			{
				foreach (XmlNode xmlNode in paramObjectNodes)
				{
					if (!Parser.HasAttribute(xmlNode, "Name") || string.IsNullOrEmpty(xmlNode.Attributes["Name"].Value) || (!Parser.HasAttribute(xmlNode, "Value") && !xmlNode.HasChildNodes))
					{
						break;
					}
					string name = xmlNode.Attributes["Name"].Value;
					// A Value attribute is taken as a literal string; otherwise the first child's
					// inner XML is parsed as XAML into an object.
					if (Parser.HasAttribute(xmlNode, "Value"))
					{
						list.Add(new RuntimeParameter(name, xmlNode.Attributes["Value"].Value));
					}
					else
					{
						try
						{
							StringReader input = new StringReader(xmlNode.FirstChild.InnerXml);
							object value = XamlReader.Load(XmlReader.Create(input));
							// For a Hashtable, keys that name a parameter are replaced by that
							// parameter's value, and the result becomes a Dictionary.
							if (value is Hashtable)
							{
								value = PageParser.GetDictionary(PageParser.FillTable(value as Hashtable, list));
							}
							if (value != null)
							{
								list.Add(new RuntimeParameter(name, value));
							}
						}
						catch (Exception exc)
						{
							// A XAML parse failure is reported and that ParamObject is skipped.
							RuntimeExceptions.RaiseException(this, exc);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Copies the table entries, then rebuilds them in descending order of each key's text. A
		/// null table yields an empty dictionary.
		/// </summary>
		private static Dictionary<object, object> GetDictionary(Hashtable table)
		{
			Dictionary<object, object> dictionary = new Dictionary<object, object>();
			if (table != null)
			{
				foreach (DictionaryEntry dictionaryEntry in table)
				{
					dictionary.Add(dictionaryEntry.Key, dictionaryEntry.Value);
				}
			}
			return (from x in dictionary
				orderby x.Key.ToString() descending
				select x).ToDictionary(x => x.Key, x => x.Value);
		}

		/// <summary>
		/// Each key matching a parameter key (case-insensitive) is replaced by that parameter's
		/// value, and the entry's value is kept. For example, key "Port" with parameter Port=8080
		/// becomes key 8080. A non-matching key stays unchanged.
		/// </summary>
		private static Hashtable FillTable(Hashtable table, List<RuntimeParameter> parameters)
		{
			Hashtable hashtable = new Hashtable();
			foreach (DictionaryEntry entry in table)
			{
				RuntimeParameter runtimeParameter = parameters.FirstOrDefault(x => x.Key.ToLower() == entry.Key.ToString().ToLower());
				hashtable.Add((hashtable.ContainsKey(entry.Key) || runtimeParameter == null) ? entry.Key : runtimeParameter.Value, entry.Value);
			}
			return hashtable;
		}

		public FrameworkElement FindStartPage()
		{
			// Only the first Page whose State is Start is used; any others are ignored.
			XmlNodeList xmlNodeList = this.document.SelectNodes("//*/Page[@State='Start']");
			if (xmlNodeList != null && xmlNodeList.Count > 0)
			{
				this.LoadPage(xmlNodeList[0].Attributes["ID"].Value);
				this.startPage = this.currentPage;
				// Set even when LoadPage did not create a page, so actions and next-page lookups
				// still work from the start node.
				this.currentElement = xmlNodeList[0];
			}
			return this.startPage;
		}

		public FrameworkElement GetNextPage()
		{
			if (this.currentElement != null)
			{
				// The target is read before the actions run. The page changes only if every
				// applicable action succeeds and a target exists; otherwise the current page is
				// returned again.
				string nextPageName = this.GetNextPageName(this.currentElement);
				if (this.PerformActions(this.currentElement) && !string.IsNullOrEmpty(nextPageName))
				{
					this.LoadPage(nextPageName);
				}
			}
			return this.currentPage;
		}

		/// <summary>
		/// Adopts the supplied page as current and re-points currentElement at the node of the last
		/// ID in idSequence, which GoBack may have just shortened.
		/// </summary>
		public void GoForward(FrameworkElement page)
		{
			if (page != null)
			{
				this.currentPage = page;
				if (this.idSequence.Count >= 1)
				{
					this.currentElement = this.FindPage(this.idSequence[this.idSequence.Count - 1]);
				}
			}
		}

		public void GoBack()
		{
			// The first ID is never removed. Only idSequence changes here; currentPage and
			// currentElement follow on the next GoForward.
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
				// Requires exactly one match, so a missing or duplicated ID gives null.
				if (xmlNodeList != null && xmlNodeList.Count == 1)
				{
					return xmlNodeList[0];
				}
			}
			return null;
		}

		/// <summary>
		/// Evaluates the nodeName.Condition children of a node. The first one holding a
		/// Condition.Set returns that set's chosen value at once. Otherwise each Condition.Value
		/// and Condition.Assembly result is collected and merged by AnalyzeConditionResult.
		/// </summary>
		private string GetCondition(XmlNode node, string nodeName)
		{
			if (node == null || string.IsNullOrEmpty(nodeName))
			{
				return string.Empty;
			}
			XmlNodeList xmlNodeList = node.SelectNodes("./" + nodeName + ".Condition");
			if (xmlNodeList == null)
			{
				return null;
			}
			List<string> list = new List<string>();
			foreach (XmlElement xmlElement in xmlNodeList)
			{
				if (Parser.HasChildNode(xmlElement, "Condition.Set"))
				{
					XmlNode conditionSet = xmlElement.SelectSingleNode("./Condition.Set");
					if (conditionSet != null)
					{
						return PageParser.GetConditionSetValue(conditionSet);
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
			return PageParser.AnalyzeConditionResult(list);
		}

		/// <summary>
		/// Merges the results: none gives "False", and one is returned as is. When all parse as
		/// booleans the result is "False" if any is false, else "True". Otherwise the strings are
		/// concatenated, so ["True","Yes"] gives "TrueYes".
		/// </summary>
		private static string AnalyzeConditionResult(List<string> conditions)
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

		/// <summary>
		/// Gathers Assembly, Type, Property and Method, each from a Condition.X child element or an
		/// attribute. The method name comes from Method.Name or a Name attribute, and its arguments
		/// come from Method.Param children. When both are given, Property takes precedence over
		/// Method, and the result's ToString is returned.
		/// </summary>
		private string ConditionMethodValue(XmlNode condition)
		{
			if (condition != null)
			{
				Dictionary<object, object> dictionary = new Dictionary<object, object>();
				string[] names = new string[]
				{
					"Assembly",
					"Type",
					"Property",
					"Method"
				};
				foreach (string name in names)
				{
					XmlNode xmlNode = condition.SelectSingleNode("./Condition." + name) ?? condition.SelectSingleNode("./@" + name);
					if (name == "Method" && xmlNode != null)
					{
						XmlNode nameNode = condition.SelectSingleNode("./Condition." + name + "/Method.Name") ?? condition.SelectSingleNode("./Condition." + name + "/@Name");
						dictionary.Add(name, (nameNode != null) ? nameNode.InnerText.Trim() : null);
						if (nameNode != null)
						{
							XmlNodeList xmlNodeList = condition.SelectNodes("./Condition." + name + "/Method.Param");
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
						dictionary.Add(name, (xmlNode != null) ? xmlNode.InnerText : null);
					}
				}
				if (dictionary.Count > 0 && dictionary.ContainsKey("Assembly") && dictionary.ContainsKey("Type"))
				{
					string assembly = dictionary["Assembly"].ToString();
					string type = dictionary["Type"].ToString();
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

		/// <summary>
		/// Reads the Condition.Value child (or a Value attribute) and returns "True" or "False"
		/// from the bracket-expression evaluator.
		/// </summary>
		private static string ConditionValue(XmlNode condition)
		{
			if (condition != null && condition.HasChildNodes)
			{
				XmlNode xmlNode = condition.SelectSingleNode("./Condition.Value") ?? condition.SelectSingleNode("./@Value");
				if (xmlNode != null)
				{
					return PageParser.GetConditionValue(xmlNode.InnerText).ToString();
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns the Value of the first Set whose Condition expression is true, or an empty
		/// string when none is.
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
			foreach (XmlElement xmlElement in xmlNodeList)
			{
				if (xmlElement.HasAttribute("Value") && xmlElement.HasAttribute("Condition"))
				{
					string condition = xmlElement.GetAttribute("Condition");
					if (!string.IsNullOrEmpty(condition))
					{
						if (PageParser.GetConditionValue(condition))
						{
							return xmlElement.GetAttribute("Value");
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Terms look like [Name=value] or [Name!=value]. Without "]AND[" in the text, any true
		/// term makes the result true, and none gives false. With it, any false term makes the
		/// result false, and none gives true. For example, "[Mode=Full]AND[Lang!=de]" needs both
		/// terms to hold.
		/// </summary>
		private static bool GetConditionValue(string value)
		{
			bool anyTerm = PageParser.GetMatches(value, "\\]AND\\[").Count == 0;
			List<string> matches = PageParser.GetMatches(value, "\\[\\w*\\!?=\\w*\\]");
			if (matches != null && matches.Count > 0)
			{
				foreach (string term in matches)
				{
					bool condResult = PageParser.GetCondResult(term);
					if (anyTerm && condResult)
					{
						return true;
					}
					if (!anyTerm && !condResult)
					{
						return false;
					}
				}
			}
			return !anyTerm;
		}

		/// <summary>
		/// The parameter named left of the sign is compared case-insensitively with the right side.
		/// When the parameter has no value, [X!=a] is true and [X=a] is false. A term that does not
		/// split into exactly two parts is false.
		/// </summary>
		private static bool GetCondResult(string value)
		{
			string equalsSign = "=";
			string notEqualsSign = "!=";
			string term = value.Trim(new char[]
			{
				'[',
				']'
			});
			bool negated = term.Contains(notEqualsSign);
			string[] parts;
			if (!negated)
			{
				parts = term.Split(new string[] { equalsSign }, StringSplitOptions.None);
			}
			else
			{
				parts = term.Split(new string[] { notEqualsSign }, StringSplitOptions.None);
			}
			if (parts.Length != 2)
			{
				return false;
			}
			string parameter = RuntimeParameters.GetStringParameter(parts[0]);
			if (!string.IsNullOrEmpty(parameter))
			{
				bool equal = string.Compare(parameter, parts[1], true) == 0;
				return equal != negated;
			}
			return negated;
		}

		private static List<string> GetMatches(string text, string pattern)
		{
			MatchCollection matchCollection = Regex.Matches(text, pattern);
			List<string> list = new List<string>();
			foreach (Match match in matchCollection)
			{
				list.Add(match.ToString());
			}
			return list;
		}

		/// <summary>
		/// Arguments first get ${name} substitution from the document's Param values. Because those
		/// are all strings, only an overload whose parameters are all strings is found. No instance
		/// or no matching method gives null.
		/// </summary>
		private static object GetMethodResult(XmlDocument doc, string assembly, string type, string methodName, params string[] parameters)
		{
			object result = null;
			object instance = Parser.CreateInstance(assembly, type);
			if (instance != null)
			{
				List<Type> parameterTypes = new List<Type>();
				if (parameters != null && parameters.Length > 0)
				{
					foreach (string value in PageParser.ReplaceParameters(doc, parameters))
					{
						parameterTypes.Add(value.GetType());
					}
				}
				MethodInfo method = instance.GetType().GetMethod(methodName, parameterTypes.ToArray());
				if (method != null)
				{
					result = method.Invoke(instance, PageParser.ReplaceParameters(doc, parameters));
				}
			}
			return result;
		}

		private static object GetProperty(string assembly, string type, string property)
		{
			object result = null;
			object instance = Parser.CreateInstance(assembly, type);
			if (instance != null)
			{
				PropertyInfo propertyInfo = instance.GetType().GetProperty(property);
				if (propertyInfo != null)
				{
					result = propertyInfo.GetValue(instance, null);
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
		/// Replaces each ${name} in every value with the value of the parameter of that key
		/// (case-insensitive), in a single pass in list order. The parameter objects are changed in
		/// place, so the returned list shares them with the input. For example, Root=C:\app and
		/// Bin=${Root}\bin turn Bin into C:\app\bin.
		/// </summary>
		private static List<RuntimeParameter> ReplaceParameters(IEnumerable<RuntimeParameter> table)
		{
			List<RuntimeParameter> list = new List<RuntimeParameter>(table);
			foreach (RuntimeParameter runtimeParameter in table)
			{
				string text = runtimeParameter.Value.ToString();
				foreach (Match match in Regex.Matches(text, "\\${\\w*}"))
				{
					string replaceKey = match.Value.TrimStart(new char[]
					{
						'$',
						'{'
					}).TrimEnd(new char[]
					{
						'}'
					});
					RuntimeParameter replacement = table.FirstOrDefault(x => x.Key.ToLower() == replaceKey.ToLower());
					if (replacement != null)
					{
						text = text.Replace(match.Value, replacement.Value.ToString());
					}
				}
				runtimeParameter.Value = text;
			}
			return list;
		}

		/// <summary>
		/// Placeholders are resolved from the raw Value attributes of Param nodes, not from
		/// localized or file-prefixed values. A placeholder with no matching Param stays in the
		/// text.
		/// </summary>
		private static string ReplaceParameter(XmlDocument doc, string value)
		{
			string result = value;
			foreach (Match match in Regex.Matches(value, "\\${\\w*}"))
			{
				string replaceKey = match.Value.TrimStart(new char[]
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
					result = result.Replace(match.Value, xmlNode.Attributes["Value"].Value);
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

		/// <summary>
		/// State changes only when the node exists and has both Assembly and PageType. The 'as'
		/// cast leaves currentPage null if the created object is not a FrameworkElement. Each
		/// successful load appends its ID to idSequence.
		/// </summary>
		private void LoadPage(string pageID)
		{
			if (!string.IsNullOrEmpty(pageID))
			{
				XmlNode xmlNode = this.FindPage(pageID);
				if (xmlNode != null)
				{
					string assemblyName = Parser.HasAttribute(xmlNode, "Assembly") ? xmlNode.Attributes["Assembly"].Value.Trim() : string.Empty;
					string pageType = Parser.HasAttribute(xmlNode, "PageType") ? xmlNode.Attributes["PageType"].Value.Trim() : string.Empty;
					if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(pageType))
					{
						this.currentPage = Parser.CreateInstance(assemblyName, pageType) as FrameworkElement;
						this.currentElement = xmlNode;
						this.idSequence.Add(pageID);
					}
				}
			}
		}

		/// <summary>
		/// Resolution order: a NextPage attribute, then a single NextPage child's ID. With several
		/// children, the first one whose Condition list covers the page's evaluated Page.Condition
		/// result is chosen. No match gives null.
		/// </summary>
		private string GetNextPageName(XmlNode currentPageNode)
		{
			if (currentPageNode != null)
			{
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
						select node.Attributes["ID"].Value.Trim()).FirstOrDefault();
				}
			}
			return null;
		}

		private static bool CompareConditions(string nodeCondition, string pageCondition)
		{
			// Both values are |-separated lists, compared case-insensitively. Every segment of the
			// page condition must be among the node's, so a node with fewer segments never matches.
			List<string> nodeSegments = new List<string>(nodeCondition.Split(new char[]
			{
				'|'
			}));
			List<string> pageSegments = new List<string>(pageCondition.Split(new char[]
			{
				'|'
			}));
			// For example, node "a|b|c" and page "B|a" match, but node "a" and page "a|b" do not.
			if (nodeSegments.Count < pageSegments.Count)
			{
				return false;
			}
			foreach (string value in pageSegments)
			{
				if (nodeSegments.Count(x => string.Compare(x, value, true) == 0) == 0)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A null list counts as success. An action with a condition runs only when its
		/// Action.Condition result equals "True" (case-insensitive); one without a condition always
		/// runs. All stops at the first action that returns false, so later actions are skipped.
		/// </summary>
		private bool PerformActions(XmlNodeList actionsList)
		{
			return actionsList == null || actionsList.Cast<XmlNode>().Where(node => !PageParser.HasActionCondition(node) || string.Compare(this.GetCondition(node, "Action"), bool.TrueString, true) == 0).All(this.PerformAction);
		}

		/// <summary>
		/// A node counts as conditional through either a Condition attribute or at least one
		/// Action.Condition child.
		/// </summary>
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

		/// <summary>
		/// Returns false when Assembly or ActionType is missing or empty, or when the created type
		/// has no Perform method, which stops the remaining actions. Perform's result is cast to
		/// bool.
		/// </summary>
		private bool PerformAction(XmlNode action)
		{
			bool result = false;
			bool closeMainWindow = Parser.HasAttribute(action, "CloseMainWindow") && string.Compare(action.Attributes["CloseMainWindow"].Value, bool.TrueString, true) == 0;
			if (action != null && Parser.HasAttributes(action, new string[]
			{
				"Assembly",
				"ActionType"
			}))
			{
				string assemblyName = action.Attributes["Assembly"].Value;
				string actionType = action.Attributes["ActionType"].Value;
				if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(actionType))
				{
					object instance = Parser.CreateInstance(assemblyName, actionType);
					MethodInfo method = instance != null ? instance.GetType().GetMethod("Perform") : null;
					if (method != null)
					{
						// ContinueOnError defaults to true, so a failed Perform blocks navigation
						// only when it is explicitly false.
						bool continueOnError = Parser.HasAttribute(action, "ContinueOnError") ? bool.Parse(action.Attributes["ContinueOnError"].Value.Trim()) : true;
						if (closeMainWindow)
						{
							// With CloseMainWindow set, HideWindow is raised before Perform and
							// CloseWindow after it.
							this.HideWindow(null, new EventArgs());
						}
						bool performed = (bool)method.Invoke(instance, null);
						result = performed || continueOnError;
						RuntimeExceptions.RaiseMessage(null, "ACTION: '" + actionType + (performed ? "' completed successfully." : "' failed."));
						if (closeMainWindow)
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

		/// <summary>
		/// Runs the current page's actions without moving to another page.
		/// </summary>
		public bool PerformCurrentActions()
		{
			return this.PerformActions(this.currentElement);
		}

		/// <summary>
		/// Raised just before an action marked CloseMainWindow runs.
		/// </summary>
		public event EventHandler HideWindow;

		/// <summary>
		/// Raised after an action marked CloseMainWindow has finished, with this parser as sender.
		/// </summary>
		public event EventHandler CloseWindow;
	}
}
