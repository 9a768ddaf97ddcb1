using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

namespace GameScene.Utils.Board
{
	/// <summary>
	/// Turns a board XML file from the app bundle into BoardData. Failures return null, and the
	/// reason is left in ErrorMessage.
	/// </summary>
	public static class BoardDataFilesUtil
	{
		/// <summary>
		/// Set on every failure path and never cleared on success, so it can still hold an earlier
		/// load's message.
		/// </summary>
		public static string ErrorMessage { get; private set; }

		/// <summary>
		/// Load board file from FileUtil and then Set BoardData
		/// </summary>
		public static Data.Board.BoardData LoadBoardDataFromFile(string boardName)
		{
			// Game Scene manager 가 가지고 있는 board name으로 board 파일 읽고 List로 변경
			Data.Board.BoardData boardData = new Data.Board.BoardData();
			// The portal manager is reset before the file is read, so the reset happens even when
			// the load then fails.
			Utils.GameObject.PortalManager.InitPortalManager();

			//아무 값도 들어있지 않은 TileData
			//새로운 리스트를 만들어주어야 2중으로 보드 TileData가 누적되지 않게 된다.
			try
			{
				// For example, boardName "stage1" gives "BoardData/stage1.xml".
				string filepath = "BoardData/" + boardName + ".xml";

				XmlDocument xmlDoc = XML.LoadAppBundleXmlDocument(filepath);

				// 보드 파일 Load가 성공한 경우 Xml을 파싱하여 List로 변경
				if (xmlDoc != null)
				{
					// On a parse failure this returns null and has already set ErrorMessage; the
					// null is then returned without building a cube pool.
					boardData = ConvertXmlDocToBoardData(xmlDoc);
					if (boardData != null)
						boardData.GenerateCubePool();
				}
				else
				{
					ErrorMessage = "Board file not found: " + filepath;
					return null;
				}

				return boardData;
			}
			catch (Exception e)
			{
				ErrorMessage = e.Message;
				return null;
			}
		}
		
		#region Area for xml data
		/// <summary>
		/// Expects ChildNodes[1] to be the board element, with id, name and the raw tile grid as
		/// its first three children in that order. RandomCubeType and DropCubeType are found by
		/// name and may be absent. Any exception makes this return null.
		/// </summary>
		public static Data.Board.BoardData ConvertXmlDocToBoardData(XmlDocument xmlDoc)
		{
			Data.Board.BoardData data = new Data.Board.BoardData();

			try
			{
				data.BoardId = Convert.ToInt32(xmlDoc.ChildNodes[1].ChildNodes[0].InnerXml);
				data.BoardName = xmlDoc.ChildNodes[1].ChildNodes[1].InnerXml;
				XmlElement TypeNodeList = (XmlElement)xmlDoc.ChildNodes[1]["RandomCubeType"];
				XmlElement DropNodeList = (XmlElement)xmlDoc.ChildNodes[1]["DropCubeType"];
				string rawData = xmlDoc.ChildNodes[1].ChildNodes[2].InnerXml;
				List<List<string>> xmlList = ConvertRawBoardDataToList(rawData);
				List<List<Data.Board.GenericBoardTileData>> boardTileList = new List<List<Data.Board.GenericBoardTileData>>();
				data.RandomCubeChanceList = ConvertRandomCubeChanceToList(TypeNodeList);
				data.DropCubeChanceList = ConvertDropCubeChanceToList(DropNodeList);

				// row
				for (int i = 0; i < xmlList.Count; i++)
				{
					Debug.LogWarning("Line " + i + " : ");
					List<Data.Board.GenericBoardTileData> boardTileLine = new List<Data.Board.GenericBoardTileData>();

					// column
					for (int j = 0; j < xmlList[i].Count; j++)
					{
						Debug.LogWarning(xmlList[i][j] + "|");

						// The column j is passed as x and the row i as y. A null tile is left out,
						// so a row can hold fewer tiles than symbols, and list position then
						// differs from the column.
						Data.Board.GenericBoardTileData boardTile = BoardTileFactory.InitBoardTileFromSymbol(xmlList[i][j], j, i, data.RandomCubeChanceList);

						if (boardTile != null)
							boardTileLine.Add(boardTile);
					}

					// Rows are added even when every tile in them came back null.
					boardTileList.Add(boardTileLine);
				}

				data.TileList = boardTileList;

				return data;
			}
			catch (Exception e)
			{
				ErrorMessage = e.Message;
				Debug.LogError(e.StackTrace);

				return null;
			}
		}

		static List<List<string>> ConvertRawBoardDataToList(string data)
		{
			List<List<string>> boardDataList = new List<List<string>>();
			// Removes tabs, drops empty lines, splits each line on '|' and lowercases every
			// symbol. For example "\tA|b\n\tc|D" becomes [["a","b"],["c","d"]]. Spaces are kept,
			// and a trailing '|' gives an empty last symbol.
			data = data.Replace("\t", String.Empty);
			// Change Line string to '/n'
			string[] lines = data.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
			foreach (var line in lines)
			{
				List<string> lineList = new List<string>();
				string[] blocks = line.Split(new char[] { '|' });
				if (blocks.Length > 0)
				{
					foreach (var blockName in blocks)
					{
						lineList.Add(blockName.ToLowerInvariant());
					} // End Blocks
				}
				boardDataList.Add(lineList);
			} // End lines

			return boardDataList;
		}
		#endregion

		/// <summary>
		/// Each child element's text is one symbol. A known symbol gets its CubeType through the
		/// dictionary name and a chance of 1. An unknown symbol is still added, with Type and
		/// GenerateChance left at their defaults. With no element, CubeType 0 to 5 are each used
		/// with a chance of 1.
		/// </summary>
		private static List<Data.Board.BoardData.CubeChance> ConvertRandomCubeChanceToList(XmlElement nodeList)
		{
			List<Data.Board.BoardData.CubeChance> result = new List<Data.Board.BoardData.CubeChance>();

			if (nodeList != null)
			{
				// Every child must be an element; any other node kind fails the cast, and the
				// whole board load returns null.
				foreach (XmlElement node in nodeList.ChildNodes)
				{
					Data.Board.BoardData.CubeChance typeChance = new Data.Board.BoardData.CubeChance();
					typeChance.Symbol = node.InnerText;
					if (BoardSymbolUtil.BoardSymbolDictionary.ContainsKey(typeChance.Symbol))
					{
						// Enum.Parse throws when the dictionary name is not a CubeType member.
						CubeType type = (CubeType)Enum.Parse(typeof(CubeType), BoardSymbolUtil.BoardSymbolDictionary[typeChance.Symbol].Name);
						typeChance.Type = (int)type;
						typeChance.GenerateChance = 1;
					}
					result.Add(typeChance);
				}
			}
			else
			{
				for (int i = 0; i < 6; ++i)
				{
					var typeChance = new Data.Board.BoardData.CubeChance();
					CubeType type = (CubeType)i;
					var symbol = BoardSymbolUtil.GetSymbolFromObjectname(type.ToString());
					typeChance.Symbol = symbol;
					typeChance.Type = i;
					typeChance.GenerateChance = 1;
					result.Add(typeChance);
				}
			}

			return result;

		}

		/// <summary>
		/// Each child holds the symbol in its first child and an integer weight in its second. With
		/// no element, CubeType 0 to 5 each get a weight of 14, so 84 in all.
		/// </summary>
		private static List<Data.Board.BoardData.CubeChance> ConvertDropCubeChanceToList(XmlElement nodeList)
		{
			List<Data.Board.BoardData.CubeChance> result = new List<Data.Board.BoardData.CubeChance>();

			if (nodeList != null)
			{
				foreach (XmlElement node in nodeList.ChildNodes)
				{
					Data.Board.BoardData.CubeChance typeChance = new Data.Board.BoardData.CubeChance();
					typeChance.Symbol = node.ChildNodes[0].InnerText;
					// A non-numeric weight throws, which fails the whole board load.
					typeChance.GenerateChance = Convert.ToInt32(node.ChildNodes[1].InnerText);
					if (BoardSymbolUtil.BoardSymbolDictionary.ContainsKey(typeChance.Symbol))
					{
						CubeType type = (CubeType)Enum.Parse(typeof(CubeType), BoardSymbolUtil.BoardSymbolDictionary[typeChance.Symbol].Name);
						typeChance.Type = (int)type;
					}
					result.Add(typeChance);
				}
			}
			else
			{
				for (int i = 0; i < 6; ++i)
				{
					var typeChance = new Data.Board.BoardData.CubeChance();
					CubeType type = (CubeType)i;
					var symbol = BoardSymbolUtil.GetSymbolFromObjectname(type.ToString());
					typeChance.Symbol = symbol;
					typeChance.Type = i;
					typeChance.GenerateChance = 14;
					result.Add(typeChance);
				}
			}

			return result;

		}
	}
}
