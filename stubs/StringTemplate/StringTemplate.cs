// Stand-in for StringTemplate 3 (Antlr3.ST): renders a template in angle-bracket syntax with
// <attr> and <if(attr)>...<else>...<endif> (nestable, also <if(!attr)>). An attribute tests true
// when it is set, not null and not false; a missing one renders empty.
using System;
using System.Collections.Generic;
using System.Text;

namespace Antlr3.ST.Language
{
    public class AngleBracketTemplateLexer { }
}

namespace Antlr3.ST
{
    public class StringTemplate
    {
        readonly string _Template;
        readonly Dictionary<string, object> _Attributes = new Dictionary<string, object>();
        string _Stop;

        public StringTemplate(string template, Type lexer)
        {
            _Template = template ?? "";
        }

        public void SetAttribute(string name, object value)
        {
            _Attributes[name] = value;
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            Render(0, result, true);
            return result.ToString();
        }

        // Appends from i up to an <else>, <endif> or the end (which one is left in _Stop); returns
        // the index after it.
        int Render(int i, StringBuilder result, bool emit)
        {
            string t = _Template;
            while (i < t.Length)
            {
                int open = t.IndexOf('<', i);
                int close = open < 0 ? -1 : t.IndexOf('>', open);
                if (close < 0)
                {
                    if (emit) result.Append(t, i, t.Length - i);
                    break;
                }
                if (emit) result.Append(t, i, open - i);
                string tag = t.Substring(open + 1, close - open - 1).Trim();
                i = close + 1;
                if (tag.StartsWith("if(") && tag.EndsWith(")"))
                {
                    bool condition = Test(tag.Substring(3, tag.Length - 4).Trim());
                    i = Render(i, result, emit && condition);
                    if (_Stop == "else") i = Render(i, result, emit && !condition);
                }
                else if (tag == "else" || tag == "endif")
                {
                    _Stop = tag;
                    return i;
                }
                else if (emit)
                {
                    object value;
                    if (_Attributes.TryGetValue(tag, out value) && value != null) result.Append(value);
                }
            }
            _Stop = null;
            return t.Length;
        }

        bool Test(string expression)
        {
            if (expression.StartsWith("!")) return !Test(expression.Substring(1).Trim());
            object value;
            return _Attributes.TryGetValue(expression, out value) && value != null && !(value is bool && !(bool)value);
        }
    }
}
