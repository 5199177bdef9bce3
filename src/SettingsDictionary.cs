using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

// Named settings read from xml (<Settings><Setting Name="..." Value="..."/></Settings>). A value can
// hold {Name} parts that stand for other settings.
public class SettingsDictionary : Dictionary<string, string>
{
    static readonly Regex s_placeholder = new Regex(@"\{(\w+)\}");

    public void LoadXml(string sXml)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(sXml);

        foreach (XmlElement eSetting in xmlDoc.SelectNodes("//Setting"))
            this[eSetting.GetAttribute("Name")] = eSetting.GetAttribute("Value");
    }

    // The value with each {Name} part replaced by that setting's own compounded value.
    public string GetCompoundedValue(string sName)
    {
        return SubstituteInText(this[sName]);
    }

    // Replaces the {Name} parts of any text that name a setting; others are left as they are.
    public string SubstituteInText(string sText)
    {
        return s_placeholder.Replace(sText, m => ContainsKey(m.Groups[1].Value) ? GetCompoundedValue(m.Groups[1].Value) : m.Value);
    }
}
