/*
 * Data record pairing a level objective and constraint with arrays of booster types.
 */
using UnityEngine;


using System.Xml.Serialization;

public class BoosterConfig {
	public LevelData.OBJECTIVE Objective;
	public LevelData.CONSTRAINT Constraint;
	
	public BoosterTypeDef[] StartGameBooster;
	public BoosterTypeDef[] InGameBooster;
		
}
