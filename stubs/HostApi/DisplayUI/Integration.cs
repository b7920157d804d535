// Stand-in for the desktop GIS host API (ESRI.ArcGIS.DisplayUI): only the members this project calls.
// The symbol selector keeps the symbols added to it; its dialog needs the host's user interface.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Display;

namespace ESRI.ArcGIS.DisplayUI
{
    public interface ISymbolSelector
    {
        void AddSymbol(ISymbol symbol);
        bool SelectSymbol(int hWnd);
        ISymbol GetSymbolAt(int index);
    }

    public class SymbolSelectorClass : ISymbolSelector
    {
        private readonly List<ISymbol> symbols = new List<ISymbol>();

        public void AddSymbol(ISymbol symbol) { symbols.Add(symbol); }

        public bool SelectSymbol(int hWnd)
        {
            throw new NotSupportedException("The symbol selector needs the host's user interface.");
        }

        public ISymbol GetSymbolAt(int index) { return symbols[index]; }
    }
}
