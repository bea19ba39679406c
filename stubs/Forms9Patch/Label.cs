// Stand-in for Forms9Patch.Label: a Xamarin.Forms label showing HTML text.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Forms9Patch
{
    /// <summary>
    /// A label whose <see cref="HtmlText"/> is shown as formatted text: bold (b, strong, h1-h6),
    /// italic (i, em) and underlined (u) runs, line breaks (br) and paragraphs (p, div, headings,
    /// list items); other tags are left out, entities decoded and white space collapsed.
    /// </summary>
    public class Label : Xamarin.Forms.Label
    {
        public static readonly BindableProperty HtmlTextProperty =
            BindableProperty.Create(nameof(HtmlText), typeof(string), typeof(Label), null,
                propertyChanged: (b, o, n) => ((Label)b).FormattedText = Format((string)n));

        private static readonly Regex Token = new Regex(@"<(/?)\s*([a-zA-Z0-9]+)[^>]*?(/?)>|[^<]+|<", RegexOptions.Compiled);
        private static readonly Regex Space = new Regex(@"\s+", RegexOptions.Compiled);

        /// <summary>The text to show, in HTML.</summary>
        public string HtmlText
        {
            get { return (string)GetValue(HtmlTextProperty); }
            set { SetValue(HtmlTextProperty, value); }
        }

        private static FormattedString Format(string html)
        {
            if (html == null)
                return null;

            var formatted = new FormattedString();
            var text = new StringBuilder();
            int bold = 0, italic = 0, underline = 0;

            void Flush()
            {
                if (text.Length == 0)
                    return;
                formatted.Spans.Add(new Span
                {
                    Text = text.ToString(),
                    FontAttributes = (bold > 0 ? FontAttributes.Bold : FontAttributes.None) | (italic > 0 ? FontAttributes.Italic : FontAttributes.None),
                    TextDecorations = underline > 0 ? TextDecorations.Underline : TextDecorations.None
                });
                text.Clear();
            }

            int TrailingNewlines()
            {
                var count = 0;
                for (var i = text.Length - 1; i >= 0 && text[i] == '\n'; i--)
                    count++;
                if (count < text.Length)
                    return count;
                for (var s = formatted.Spans.Count - 1; s >= 0; s--)
                {
                    var spanText = formatted.Spans[s].Text;
                    var i = spanText.Length - 1;
                    for (; i >= 0 && spanText[i] == '\n'; i--)
                        count++;
                    if (i >= 0)
                        return count;
                }
                // Nothing shown yet counts as the start of a paragraph.
                return 2;
            }

            bool AtLineStart() => TrailingNewlines() > 0;

            void Break(int lines)
            {
                while (text.Length > 0 && text[text.Length - 1] == ' ')
                    text.Length--;
                text.Append('\n', System.Math.Max(0, lines - TrailingNewlines()));
            }

            foreach (Match match in Token.Matches(html))
            {
                if (!match.Groups[2].Success)
                {
                    var run = Space.Replace(WebUtility.HtmlDecode(match.Value), " ");
                    if (AtLineStart())
                        run = run.TrimStart();
                    text.Append(run);
                    continue;
                }

                var closing = match.Groups[1].Value == "/";
                var change = closing ? -1 : match.Groups[3].Value == "/" ? 0 : 1;
                // Tags outside this list, such as font, are dropped without effect in this stub,
                // so colors and sizes in the HTML are not shown, unlike Forms9Patch.Label, which
                // applies them.
                switch (match.Groups[2].Value.ToLowerInvariant())
                {
                    case "b": case "strong":
                        Flush(); bold += change; break;
                    case "i": case "em":
                        Flush(); italic += change; break;
                    case "u":
                        Flush(); underline += change; break;
                    case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
                        Break(2); Flush(); bold += change; break;
                    case "br":
                        text.Append('\n'); break;
                    case "p": case "div":
                        Break(2); break;
                    case "li":
                        Break(1);
                        if (!closing)
                            text.Append("• ");
                        break;
                    case "ul": case "ol":
                        Break(1); break;
                }
                if (bold < 0) bold = 0;
                if (italic < 0) italic = 0;
                if (underline < 0) underline = 0;
            }

            while (text.Length > 0 && char.IsWhiteSpace(text[text.Length - 1]))
                text.Length--;
            Flush();
            return formatted;
        }
    }
}
