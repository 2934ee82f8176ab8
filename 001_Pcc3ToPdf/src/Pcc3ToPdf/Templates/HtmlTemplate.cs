/*
 * Renders PCC-3 declaration data into an HTML page by text substitution. The constructor reads the
 * template for a version; LoadValues then fills three per-page dictionaries from the XML, and
 * ProcessTemplate replaces each "{value-<id>}" placeholder with its value and writes the result to
 * a fixed file, returning its path. For item ids that are choice lists, an IHtmpPart renderer
 * turns the selected number into list markup with one entry marked "checked" and the rest
 * "unchecked". LoadValues must run before ProcessTemplate, or only the unfilled template is
 * written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using NLog;

namespace Pcc3ToPdf.Templates
{
    public class HtmlTemplate
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Values for pages 1 to 3, keyed by the value element's id.
        /// </summary>
        private Dictionary<string, string> page1;
        private Dictionary<string, string> page2;
        private Dictionary<string, string> page3;
        private string template;
        private string templateWithValuesPath;
        private ItemParts parts;

        /// <summary>
        /// The paths are relative to the current directory, and ReadAllText throws at construction
        /// if the version's template file is absent.
        /// </summary>
        public HtmlTemplate(string version = "v1")
        {
            parts = new ItemParts();
            
            page1 = new Dictionary<string, string>();
            page2 = new Dictionary<string, string>();
            page3 = new Dictionary<string, string>();
            var templatePath = Path.Combine("html", version, "pcc-3.html");
            template = File.ReadAllText(templatePath, System.Text.Encoding.UTF8);
            templateWithValuesPath = Path.Combine(System.Environment.CurrentDirectory, "html", version, "pcc-3-with-values.html");
        }

        /// <summary>
        /// Returns false only when an exception occurs; a wrong root element or a declaration name
        /// other than "PCC-3" still returns true with nothing loaded.
        /// </summary>
        public bool LoadValues(string valuesXmlPath)
        {
            try
            {
                var template = new XmlDocument();
                template.XmlResolver = null;
                template.Load(valuesXmlPath);
                if (template.DocumentElement != null && template.DocumentElement.Name == "declaration")
                {
                    var name = template.DocumentElement.Attributes["name"];
                    if (name?.Value == "PCC-3")
                    {
                        foreach (XmlNode pnode in template.DocumentElement.ChildNodes)
                        {
                            if (pnode is XmlElement page)
                            {
                                if (page.Name == "page" && page.HasAttribute("number"))
                                {
                                    // Pages with any other number are ignored.
                                    switch (page.Attributes["number"].Value)
                                    {
                                        case "1":
                                            {
                                                ReadPageValues(pnode, page1);
                                            }
                                            break;
                                        case "2":
                                            {
                                                ReadPageValues(pnode, page2);
                                            }
                                            break;
                                        case "3":
                                            {
                                                ReadPageValues(pnode, page3);
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                        
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                logger.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Pages are applied in order 1, 2, 3, and Replace changes every occurrence, so when two
        /// pages share an id the page 1 value fills the placeholder and later pages find nothing
        /// left to replace.
        /// </summary>
        public string ProcessTemplate()
        {
            var processed = template;

            processed = FillPage(processed, page1);
            processed = FillPage(processed, page2);
            processed = FillPage(processed, page3);
            
            // Overwrites the same output file on each call.
            File.WriteAllText(templateWithValuesPath, processed);
            return templateWithValuesPath;
        }

        private string FillPage(string processed, Dictionary<string, string> values)
        {
            foreach (var val in values)
            {
                // For id "6" and value "2" the placeholder "{value-6}" is replaced with the item 6
                // list markup showing the second entry as checked.
                var name = "{value-" + val.Key + "}";
                var value = PrepareValue(val.Key, val.Value);
                processed = processed.Replace(name, value);
            }

            return processed;
        }

        /// <summary>
        /// Ids without a renderer pass through unchanged except that an empty or null value becomes
        /// a non-breaking space, which keeps an empty cell from collapsing.
        /// </summary>
        private string PrepareValue(string key, string value)
        {
            var v = value;
            var part = parts.GetPart(key);
            if (part != null)
            {
                v = part.GetHtml(value);
            }

            if (string.IsNullOrEmpty(v))
            {
                v = "&nbsp;";
            }
            
            return v;
        }

        private void ReadPageValues(XmlNode page, Dictionary<string, string> pageHolder)
        {
            foreach (XmlNode vnode in page.ChildNodes)
            {
                if (vnode is XmlElement val && val.Name == "value" && val.HasAttribute("id"))
                {
                    var id = val.Attributes["id"].Value;
                    // A repeated id keeps the last value in document order instead of throwing.
                    if (pageHolder.ContainsKey(id))
                    {
                        pageHolder[id] = vnode.InnerText;
                    }
                    else
                    {
                        pageHolder.Add(val.Attributes["id"].Value, vnode.InnerText);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps item ids to their choice-list renderers; ids 22 and 23 use separate instances of the
    /// same renderer.
    /// </summary>
    public class ItemParts
    {
        private Dictionary<string, IHtmpPart> parts;
        public ItemParts()
        {
            parts = new Dictionary<string, IHtmpPart>();
            parts.Add("6", new Pcc3Item6());
            parts.Add("7", new Pcc3Item7());
            parts.Add("8", new Pcc3Item8());
            parts.Add("21", new Pcc3Item21());
            parts.Add("22", new Pcc3Item22_23());
            parts.Add("23", new Pcc3Item22_23());
            parts.Add("48", new Pcc3Item48());
            parts.Add("49", new Pcc3Item49());
        }

        /// <summary>
        /// Returns null for any id without a renderer, which PrepareValue treats as plain text.
        /// </summary>
        public IHtmpPart GetPart(string id)
        {
            if (parts.TryGetValue(id, out var part))
            {
                return part;
            }

            return null;
        }
    }

    public class ItemPart
    {
        /// <summary>
        /// Markers have the form "#n#". The one matching value becomes "checked", then every
        /// remaining single-digit marker becomes "unchecked". With value "1" on a two-entry
        /// template, "#1#" becomes "checked" and "#2#" becomes "unchecked". A value that matches no
        /// marker, including empty or null, leaves every entry unchecked.
        /// </summary>
        public static string GetHtml(string template, string value)
        {
            var processed = template.Replace("#" + value + "#", "checked");
            return Regex.Replace(processed, "[#]\\d[#]", "unchecked");
        }
    }

    /// <summary>
    /// Turns a selected option number into HTML for one form item.
    /// </summary>
    public interface IHtmpPart
    {
        string GetHtml(string value);
    }

    public class Pcc3Item6 : IHtmpPart
    {
        /// <summary>
        /// The marker digits are the option numbers that ItemPart.GetHtml matches against the
        /// value.
        /// </summary>
        const string Template = "<li class=\"#1#\">Złożenie deklaracji</li>" +
                                "<li class=\"#2#\">Korekta deklaracji</li>";

        public string GetHtml(string value)
        {
            return ItemPart.GetHtml(Template, value);
        }
    }
    
    public class Pcc3Item7 : IHtmpPart
    {
        /// <summary>
        /// The extra classes before each marker are kept, and only the marker is replaced.
        /// </summary>
        const string Template = "<li class=\"fl #1#\">1. podmiot zobowiązany solidarnie do zapłaty podatku</li>" +
                                "<li class=\"fl #2#\">2. strona umowy zamiany</li>" +
                                "<li class=\"fr tl w-25 #3#\">3. wspólnik spółki cywilnej</li>" +
                                "<li class=\"fl #4#\">4. podmiot, o którym mowa w art. 9 pkt 10 lit. b ustawy (pożyczkobiorca)</li>" +
                                "<li class=\"fr tl w-25 #5#\">5. inny podmiot</li>";

        public string GetHtml(string value)
        {
            return ItemPart.GetHtml(Template, value);
        }
    }
    
    public class Pcc3Item8 : IHtmpPart
    {
        const string Template = "<li class=\"#1#\">1. podatnik niebędący osobą fizyczną</li>" +
                                 "<li class=\"#2#\">2. osoba fizyczna</li>";

        public string GetHtml(string value)
        {
            return ItemPart.GetHtml(Template, value);
        }   
    }
    
    public class Pcc3Item21 : IHtmpPart
    {
        /// <summary>
        /// Options 1 to 4, selected by the single digit in the value.
        /// </summary>
        const string Template = "<li class=\"#1#\">1. umowa</li>" +
                                "<li class=\"#2#\">2. zmiana umowy</li>" +
                                "<li class=\"#3#\">3. orzeczenie sądu lub ugoda</li>" +
                                "<li class=\"#4#\">4. inne</li>";

        public string GetHtml(string value)
        {
            return ItemPart.GetHtml(Template, value);
        }   
    }
    
    public class Pcc3Item22_23 : IHtmpPart
    {
        /// <summary>
        /// Shared by items 22 and 23, which offer the same two options.
        /// </summary>
        const string Template = "<li class=\"#1#\">1. terytorium RP</li>" +
                                "<li class=\"#2#\">2. poza terytorium RP</li>";

        public string GetHtml(string value)
        {
            return ItemPart.GetHtml(Template, value);
        }
    }
    
    public class Pcc3Item48 : IHtmpPart
    {
        const string Template = "<li class=\"#1#\">1. spółka osobowa</li>" +
                                "<li class=\"#2#\">2. spółka kapitałowa</li>";

        public string GetHtml(string value)
        {
            return ItemPart.GetHtml(Template, value);
        }
    }
    
    public class Pcc3Item49 : IHtmpPart
    {
        /// <summary>
        /// Eight options, all with single-digit markers, so the regex clears every unselected one.
        /// </summary>
        const string Template = "<li class=\"#1#\">1. zawarcia umowy spółki</li>" +
                                "<li class=\"#2#\">2. zwiększenia majątku spółki albo podwyższenia kapitału zakładowego</li>" +
                                "<li class=\"#3#\">3. dopłaty</li>" +
                                "<li class=\"#4#\">4. pożyczki udzielonej spółce osobowej przez wspólnika</li>" +
                                "<li class=\"#5#\">5. oddania spółce rzeczy lub praw majątkowych do nieodpłatnego używania</li>" +
                                "<li class=\"#6#\">6. przekształcenia spółek</li>" +
                                "<li class=\"#7#\">7. łączenia spółek</li>" +
                                "<li class=\"#8#\">8. przeniesienia na terytorium Rzeczypospolitej Polskiej rzeczywistego ośrodka zarządzania spółki kapitałowej lub jej siedziby</li>";

        public string GetHtml(string value)
        {
            return ItemPart.GetHtml(Template, value);
        }
    }
}
