/*
 * Registers symbols by Id and shares one red Pen for each distinct symbol Size. Add stores only
 * the first symbol seen for an id. The lookup methods return null, "", Symbol_Type.all or 1.0 when
 * an id is absent. FindByDiameter and ContainsId scan every stored symbol instead of using the
 * key.
 */
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

using SymbolShapes;
using CADClasses;
using App.Items;
using Shapes.Text;

namespace SymbolCache
{
    public class SymbolTable
    {
        public Hashtable Symbols;
        public Hashtable Pens;
        public ItemState Context;

        public SymbolTable(ItemState state)
        {
            Context = state;
            Symbols = new Hashtable();
            Pens = new Hashtable();
        }

        public void Add(SymbolBase apert)
        {
            // If a symbol with the same Id is added again, it is ignored and the first one stays.
            if (!Symbols.ContainsKey(apert.Id))
            {
                Symbols.Add(apert.Id, apert);
            }
            // Pens are keyed by Size alone. A later symbol of a different kind with the same Size
            // therefore reuses the first pen, including whatever caps it was given.
            if (!Pens.ContainsKey(apert.Size))
            {
                Pen pen = new Pen(Color.Red, (float)apert.Size);
                if (apert.Kind == Symbol_Type.r)
                {
                    pen.StartCap = pen.EndCap = LineCap.Round;
                }
                Pens.Add(apert.Size, pen);
            }
        }

        public GraphicsPath GetPath(int number)
        {
            if (Symbols.ContainsKey(number))
            {
                return ( (SymbolBase)Symbols[number] ).getGraphicPath();
            }
            return null;
        }

        public Symbol_Type GetSymbolKind(int number)
        {
            if (Symbols.ContainsKey(number))
            {
                return ((SymbolBase)Symbols[number]).GetKind();
            }
            return Symbol_Type.all;
        }

        public SymbolBase Find(int number)
        {
            if (Symbols.ContainsKey(number))
            {
                return (SymbolBase)Symbols[number];
            }
            return null;
        }

        public int MaxId()
        {
            int ww = -1;
            // Keys are always the int Ids stored by Add. An empty table returns -1; keys 3, 10 and
            // 7 return 10.
            foreach (int i in Symbols.Keys)
            {
                if (i > ww)
                {
                    ww = i;
                }
            }
            return ww;
        }

        public string GetText(int index)
        {
            if (Symbols.ContainsKey(index))
            {
                // Only symbols of kind special are cast to TextSymbol, so every symbol with that
                // kind must be a TextSymbol.
                if (((SymbolBase)Symbols[index]).GetKind() == Symbol_Type.special)
                {
                    return ((TextSymbol)Symbols[index]).Text;
                }
                else
                {
                    return "";
                }
            }
            return "";
        }

        public double GetSymbolDiameter(int index)
        {
            if (Symbols.ContainsKey(index))
            {
                return ((SymbolBase)Symbols[index]).GetDiameter();
            }
            // An unknown index yields a diameter of 1.0 rather than a failure value.
            return 1.0f;
        }

        internal SymbolBase FindByDiameter(double d)
        {
            // Diameters are compared for exact equality. Hashtable order is unspecified, so when
            // several symbols share a diameter, any one of them may be returned.
            foreach (object apk in Symbols.Keys)
            {
                if ( ( (SymbolBase)Symbols[apk] ).GetDiameter() == d)
                {
                    return (SymbolBase)Symbols[apk];
                }
            }
            return null;
        }

        /// <summary>
        /// This gives the same answer as Symbols.ContainsKey unless a symbol's Id field was changed
        /// after it was added.
        /// </summary>
        public bool ContainsId(int ap)
        {
            foreach (object key in Symbols.Keys)
            {
                if ( ( (SymbolBase)Symbols[key] ).Id == ap)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
