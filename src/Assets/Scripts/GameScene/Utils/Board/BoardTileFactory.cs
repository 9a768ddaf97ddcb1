/*
 * Builds one board tile from the text of a board cell. A cell is a comma-separated list of
 * symbols. InitBoardTileFromSymbol uses the first symbol the table marks as a tile to choose a
 * normal, empty or empty-block tile. For a normal tile, every symbol of the cell is visited again.
 * Cube symbols spawn a cube through CubeManager, either a named type or one drawn from the level's
 * weighted chances. Portal symbols create a portal that is stored on the tile and registered with
 * PortalManager. BoardSymbolUtil must be loaded and PortalManager initialised first.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using GameScene.Data;
using GameScene.Data.Board;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.GameObject.Portal;
using GameScene.Utils.GameObject;

namespace GameScene.Utils.Board
{
    public static class BoardTileFactory
    {
        public static GenericBoardTileData InitBoardTileFromSymbol(string symbol, int positionX, 
            int positionY, List<BoardData.CubeChance> cubeChanceList)
        {
            string[] symbolComponent = symbol.Split(',');
            
            // Symbols missing from the table are skipped. A cell with no tile symbol returns null.
            foreach (string componentSymbol in symbolComponent)
            {
                if (BoardSymbolUtil.BoardSymbolDictionary.ContainsKey(componentSymbol))
                {
                    if (BoardSymbolUtil.BoardSymbolDictionary[componentSymbol] != null &&
                        BoardSymbolUtil.BoardSymbolDictionary[componentSymbol].DataType == 
                            BoardObjectType.ObjectType.Tile)
                    {
                        switch (BoardSymbolUtil.BoardSymbolDictionary[componentSymbol].Name.ToLowerInvariant())
                        {
                            case "normalboardtile":
                                return GenerateNormalBoardTileComponent(symbolComponent, positionX, 
                                                                                  positionY, cubeChanceList);

                            case "empthyboardtile":
                                return GenerateEmpthyBoardTileComponent(symbolComponent, positionX,
                                                                                 positionY);
                            case "empthyblockboardtile":
                                return GenerateEmpthyBlockBoardTileComponent(symbolComponent, positionX,
                                                                                 positionY);

                            // Any other tile name also gives a normal tile.
                            default:
                                return GenerateNormalBoardTileComponent(symbolComponent, positionX,
                                                                                         positionY, cubeChanceList);
                        }
                    }
                }
            }
            return null;
        }

        private static NormalBoardTile GenerateNormalBoardTileComponent(string[] componentSymbol, 
            int positionX, int positionY, List<BoardData.CubeChance> cubeChanceList)
        {
            NormalBoardTile result = new NormalBoardTile();
            result.PositionInBoard = new Vector2(positionX, positionY);
            List<CubeType> boardCubeChanceList = new List<CubeType>();

            // Turns the chances into a weighted list in which each type appears GenerateChance
            // times. Apple 2 and Grape 1 give [Apple, Apple, Grape], so a random pick finds Apple
            // two times in three.
            foreach (BoardData.CubeChance cubeChance in cubeChanceList)
            {
                for (int i = 0; i < cubeChance.GenerateChance; i ++)
                {
                    boardCubeChanceList.Add((CubeType)cubeChance.Type);
                }
            }

            foreach (string component in componentSymbol)
            {
                string tmpComponent = null;
                // A symbol with a dash is looked up by its text up to and including the dash, so
                // "X-3" is found as "X-". The full text still goes to the portal factory, which
                // reads the number after the dash.
                if (component.Contains("-"))
                {
                    tmpComponent = component.Substring(0,component.IndexOf('-') + 1);
                }
                else
                {
                    tmpComponent = component;
                }
                // The dictionary indexer throws KeyNotFoundException for a symbol that is not in
                // the table. A tile symbol is neither cube nor portal, so it passes through
                // without effect.
                BoardObjectType objectType = BoardSymbolUtil.BoardSymbolDictionary[tmpComponent];
                if (objectType != null)
                {
                    if (objectType.DataType == BoardObjectType.ObjectType.Cube)
                    {
                        try
                        {
                        	CubeType cubeType;
							if (objectType.Name.ToLowerInvariant() == "randomcube")
							{								
								int count = boardCubeChanceList.Count;
								int rand = UnityEngine.Random.Range(0, count);
								if(rand >= count) rand = count - 1;
								cubeType = boardCubeChanceList[rand];
							}
							else 
							{
								// A named cube symbol must match a CubeType member exactly.
								// Otherwise Enum.Parse throws ArgumentException, which is logged,
								// and no cube is spawned for that symbol.
								cubeType = (CubeType) Enum.Parse(typeof (CubeType), objectType.Name);
							}
						
							CubeManager.inst.SpawnCubeInTile(cubeType, result);
							
                        }
                        catch (ArgumentException)
                        {
                            Debug.LogError(objectType.Name + " is not a member of the enumeration.");
                        }
                    }
                    else if (objectType.DataType == BoardObjectType.ObjectType.Portal)
                    {
                        GenericPortal spawnedPortalData = GameObjectFactory
                            .CreatePortalObjectFromName(objectType.Name, component);
                        spawnedPortalData.PositionInBoard = result.PositionInBoard;
                        result.PortalData = spawnedPortalData;

                        // Any portal that is not a PortalIn is registered as an exit.
                        if (spawnedPortalData is PortalIn)
                        {
                            PortalManager.AddPortalIn(spawnedPortalData);
                        }
                        else
                        {
                            PortalManager.AddPortalOut(spawnedPortalData);
                        }
                    }
                }
            }
            return result;
        }
        
        private static EmpthyBoardTile GenerateEmpthyBoardTileComponent(string[] componentSymbol,
            int positionX, int positionY)
        {
            EmpthyBoardTile result = new EmpthyBoardTile();
            result.PositionInBoard = new Vector2(positionX, positionY);
            return result;
        }

        private static EmpthyBlockBoardTile GenerateEmpthyBlockBoardTileComponent(string[] componentSymbol,
            int positionX, int positionY)
        {
            EmpthyBlockBoardTile result = new EmpthyBlockBoardTile();
            result.PositionInBoard = new Vector2(positionX, positionY);
            return result;
        }

    }
}
