/*
 * Holds a literal text symbol with no geometry or parsing. Its string form is the stored text.
 */
namespace Shapes.Text
{
    public class TextSymbol : SymbolShapes.SymbolBase
    {
        public string Text;
        public TextSymbol()
        {
            base.Kind = CADClasses.Symbol_Type.special;
        }

        public TextSymbol(string text, int id)
        {
            Id = id;
            base.Kind = CADClasses.Symbol_Type.special;
            Text = text;
        }

        /// <summary>
        /// decimals is ignored.
        /// </summary>
        public override string ToString(int decimals)
        {
            return Text;
        }
    }
}
