/*
 * Creates portal data from a symbol table name and the raw cell symbol. "portalin" and
 * "portalout", matched case-insensitively, give the matching portal, whose pair id is the number
 * after the first dash, so "X-3" pairs with id 3. Other names return null. A missing or
 * non-numeric part after the dash throws from the list index or Convert.ToInt32.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameScene.Data;
using GameScene.Data.GameObject;
using GameScene.Data.GameObject.Cubes;
using GameScene.Data.GameObject.Portal;

namespace GameScene.Utils.GameObject
{
    public static class GameObjectFactory
    {
        public static string ErrorMessage { get; set; }
 
        public static GenericPortal CreatePortalObjectFromName(string typeName, string symbol)
        {
            switch (typeName.ToLowerInvariant())
            {
                case "portalin":
                    List<string> s1 = symbol.Split('-').ToList();
                    int portalPair1 = Convert.ToInt32(s1[1]);
                    PortalIn portalInResult = new PortalIn(symbol, portalPair1);
                    return portalInResult;

                case "portalout":
                    List<string> s2 = symbol.Split('-').ToList();
                    int portalPair2 = Convert.ToInt32(s2[1]);
                    PortalOut portalOutResult = new PortalOut(symbol, portalPair2);
                    return portalOutResult;

                default:
                    return null;
            }
        }
    }
}
