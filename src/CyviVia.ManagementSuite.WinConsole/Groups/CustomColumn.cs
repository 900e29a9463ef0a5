namespace CyviVia.ManagementSuite.WinConsole.Groups
{
    /// <summary>A device list column: its heading and the inventory attribute (BNF name) it shows.</summary>
    public class CustomColumn
    {
        public string _text;
        public string _bnf;

        public CustomColumn(string text, string bnf)
        {
            _text = text;
            _bnf = bnf;
        }

        public string Text
        {
            get { return _text; }
        }

        public string Bnf
        {
            get { return _bnf; }
        }
    }
}
