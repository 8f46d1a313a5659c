/*
 * Rebuilds a target element's inline collection from a text value, splitting the text into plain
 * runs and clickable hyperlinks for URL-like spans. Convert reads three bound values by position:
 * an object whose Resources may supply run and hyperlink styles, the element whose Inlines are
 * filled, and the text. The styles and the jump mode are kept in fields that Convert sets and that
 * the run and hyperlink factories then read. The boolean result only reports success; the real
 * output is the change made to the target's inlines.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using GalroLio.CommonHelpers;

namespace TorbeRo.Shared
{
    /// <summary>
    /// Properties of target can be: Document, Span, String, Inline
    /// Properties of source can be: Object, String
    ///
    /// The converter accepts "Paragraph" as an extra parameter, this is true when this converter is used
    /// in multiBinding with Paragraph. If this is true then the User will be able to jump to url view Hyperlink.LeftButtonDown otherwise user will be able to jump only when he will use Hyperlink.Click.
    /// This bug/feature is implemented in ".Net 3.5 Sp1" we don't know whether Microsoft will fix it or not.
    /// </summary>
    [Obfuscation]
    public class CreateInlinesWithHyperLinksConverter: IMultiValueConverter
    {   
        /// <summary>
        /// These are kept across calls: ResolveStyles overwrites them only when it finds a resource
        /// dictionary, so otherwise the styles from an earlier conversion stay in effect.
        /// </summary>
        private Style _runStyle;
        private Style _hyperlinkStyle;
        /// <summary>
        /// This is true when the target is a Paragraph; CreateHyperlink reads it to decide between
        /// MouseLeftButtonDown and Click for the jump.
        /// </summary>
        private bool _hlJumpOnLeftButtonDownButClick;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Missing inputs return false instead of throwing; fewer than three values means the
            // resources owner, the target or the text is absent.
            if (values == null) return false;
            if (values.Length < 3) return false;

            try
            {
                var targetCollection = values[1];                
                Type valuesType = targetCollection.GetType();
                _hlJumpOnLeftButtonDownButClick = valuesType == typeof(Paragraph);

                // Looked up by reflection, so any element whose Inlines property yields an
                // InlineCollection can be a target.
                PropertyInfo inlinesPropertyInfo = valuesType.GetProperty("Inlines");
                if (inlinesPropertyInfo == null) return false;

                InlineCollection inlines = inlinesPropertyInfo.GetValue(targetCollection) as InlineCollection;

                if (inlines == null) return false;

                // The inlines are cleared before the empty-text check, so null or empty text
                // leaves the target with no inlines and still reports success.
                inlines.Clear();

                var text = values[2] == null ? String.Empty : values[2].ToString();

                if (String.IsNullOrEmpty(text))
                    return true;
                
                ResolveStyles(values[0]);

                const string urlRegex = @"(?#Protocol)(?:\w{2,10}\:\/\/|~/|/)?(?#Username:Password)(?:\w+:\w+@)?(?#Subdomains)(?:(?:([-\w\d]+\.)+)(?#TopLevel Domains)(?:((\w{2,15})|(\d{1,4}))))(?#Port)(?::[\d]{1,5})?(?#Directories)(?:(?:(?:/(?:[-\w~!$+|.,=]|%[a-fA-F\d]{2})+)+|/)+|\?|#)?(?#Query)(?:(?:\?(?:[-\w~!$+|.,*:]|%[a-fA-F\d]{2})+=(?:[-\w~!$+|.,*:=()]|%[a-fA-F\d]{2})*)(?:&(?:[-\w~!$+|.,*:]|%[a-fA-F\d]{2})+=(?:[-\w~!$+|.,*:=()]|%[a-fA-F\d]{2})*)*)*(?#Anchor)(?:#(?:[-\w~!$+|.,*:=]|%[a-fA-F\d]{2})*)?";

                var regex = new Regex(urlRegex);

                int lastIndex = 0;
                // lastIndex marks the end of the text consumed so far; each accepted match adds
                // the plain text before it as a run, then the match as a hyperlink. For "go to
                // a.bc now", the match "a.bc" at index 6 gives the run "go to ", then the link,
                // and sets lastIndex to 10, which leaves " now" for the trailing run.
                foreach (Match item in regex.Matches(text))
                {
                    int itemEndIndex = item.Index + item.Length;
                    // A match is accepted only at the end of the text or when the next character
                    // is one of the listed delimiters; otherwise it is skipped, and its text stays
                    // in the surrounding plain run.
                    if (itemEndIndex < text.Length)
                    {
                        var nextChar = text.Substring(itemEndIndex, 1);
                        if (!" \n\r,.;:?!-_=+\\/|()[]{}<>*`'\"~@&#$%^".Contains(nextChar))
                            continue;
                    }
                    
                    if (item.Index != lastIndex)
                    {
                        var run = CreateRun(text.Substring(lastIndex, item.Index - lastIndex));
                        inlines.Add(run);
                    }

                    inlines.Add(CreateHyperlink(item.Value));
                    lastIndex = item.Index + item.Length;
                }

                if (lastIndex < text.Length)
                {
                    var run = CreateRun(text.Substring(lastIndex));
                    inlines.Add(run);
                }
                return true;
            }
            catch
            {
               // Any exception while building the inlines is swallowed and reported as false, and
               // the inlines added before the failure remain.
               return false;
            }
        }

        /// <summary>
        /// Conversion works one way only; the inlines cannot be turned back into the bound values.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private void ResolveStyles(object resourcesOwner)
        {
            if (resourcesOwner == null) return;

            try
            {
                PropertyInfo resourcesProp = resourcesOwner.GetType().GetProperty("Resources");
                if (resourcesProp != null)
                {
                    ResourceDictionary resources = resourcesProp.GetValue(resourcesOwner) as ResourceDictionary;
                    if (resources != null)
                    {
                        _runStyle = resources[@"runStyle"] as Style;
                        _hyperlinkStyle = resources[@"hyperlinkStyle"] as Style;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The link text is wrapped in its own styled Run, which HyperlinkJump later reads back as
        /// the address.
        /// </summary>
        private Hyperlink CreateHyperlink(string text)
        {
            var hyperlink = new Hyperlink(CreateRun(text));
            if (_hyperlinkStyle != null) hyperlink.Style = _hyperlinkStyle;
            hyperlink.ToolTip = GalroLio.Wpf.Properties.Resources.strUrlTooltip;
            if (_hlJumpOnLeftButtonDownButClick) 
                hyperlink.MouseLeftButtonDown += (sender, e) => { HyperlinkJump(sender); };
            else
                hyperlink.Click += (sender, e) => { HyperlinkJump(sender); };            
            return hyperlink;
        }

        private void HyperlinkJump(object hyperLinkAsObject)
        {
            // Assumes the first inline is the Run created by CreateHyperlink; its text is passed
            // on unchanged as the URL.
            var urlRun = (Run)((Hyperlink) hyperLinkAsObject).Inlines.FirstInline;
            CommonOsObjects.Web.GoToUrl(urlRun.Text, false);
        }

        private Run CreateRun(string text)
        {
            var run = new Run(text);
            if (_runStyle != null) run.Style =  _runStyle;
            return run;
        }

    }
}
