/*
 * Loads the table that maps board file symbols to object kinds. InitialBoardSymbolData reads
 * BoardSymbolReference.xml from the app bundle and fills BoardSymbolDictionary, keyed by symbol.
 * Each entry holds a name and whether it is a tile, cube, obstacle or portal. BoardTileFactory
 * reads this table, so it must be loaded before a board is built. GetSymbolFromObjectname searches
 * the other way, from name to symbol.
 */
using System.Collections.Generic;
using System.Xml;
using GameScene.Data;

namespace GameScene.Utils.Board
{
    public static class BoardSymbolUtil
    {
        private static bool _isInit = false;
        public static bool IsInstantiate
        {
            get { return _isInit; }
            private set { _isInit = value; }
        }

        public static Dictionary<string, BoardObjectType> BoardSymbolDictionary { get; private set; }

        public static bool InitialBoardSymbolData()
        {
            IsInstantiate = false;
            BoardSymbolDictionary = new Dictionary<string, BoardObjectType>();

            try
            {
                XmlDocument document = XML.LoadAppBundleXmlDocument("BoardSymbolReference.xml");
                if (document != null)
                {
                    // Entries are the children of the document's second top-level node (index 1).
                    // Children without a Name element are skipped.
                    foreach (XmlNode node in document.ChildNodes[1].ChildNodes)
                    {
                        if (node["Name"] != null)
                        {
                            string nodeName = node["Name"].InnerXml;
                            // The first entry for a symbol wins, and later duplicates are ignored.
                            if (!BoardSymbolDictionary.ContainsKey(node["Symbol"].InnerXml))
                            {
                                string symbol = node["Symbol"].InnerXml;
                                string typeName = node.Attributes["TypeName"].Value;
                                BoardObjectType boardObjectTypeData = new BoardObjectType();

                                // Matching is case-insensitive. An unrecognised TypeName leaves
                                // DataType at its default.
                                switch (typeName.ToLowerInvariant())
                                {
                                    case "boardtile":
                                        boardObjectTypeData.DataType = BoardObjectType.ObjectType.Tile;
                                        break;
                                    case "cube":
                                        boardObjectTypeData.DataType = BoardObjectType.ObjectType.Cube;
                                        break;
                                    case "obstacle":
                                        boardObjectTypeData.DataType = BoardObjectType.ObjectType.Obstacle;
                                        break;
                                    case "portal":
                                        boardObjectTypeData.DataType = BoardObjectType.ObjectType.Portal;
                                        break;
                                }

                                boardObjectTypeData.Name = nodeName;
                                boardObjectTypeData.Symbol = symbol;
                                BoardSymbolDictionary.Add(symbol, boardObjectTypeData);
                            }
                        }
                    }
                }
                // A null document still counts as success, with an empty table.
                IsInstantiate = true;
                return true;
            }
            catch
            {
                // Any error, such as an entry without a Symbol element or TypeName attribute,
                // reports failure. Entries added before the error stay in the table.
                IsInstantiate = false;
                return false;
            }
        }

        /// <summary>
        /// Linear, case-insensitive search by name. Returns the empty string when no entry matches.
        /// </summary>
        public static string GetSymbolFromObjectname(string name)
        {
            string definedSymbol = string.Empty;
            foreach (string symbol in BoardSymbolDictionary.Keys)
            {
                BoardObjectType data = BoardSymbolDictionary[symbol];
                if (data.Name.ToLowerInvariant() == name.ToLowerInvariant())
                {
                    return data.Symbol;
                }
            }

            return definedSymbol;
        }
    }
}
