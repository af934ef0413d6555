/*
 * Plain record of one character's result in a finished match, flagged relative to the local
 * player's team; elo starts at 1500.
 */
using UnityEngine;

public class BattleResult
{
	public string 	playerName 				= string.Empty;
	public bool 	isMine 					= false;
	public bool 	isAlly 					= false;
	public bool 	belongsToWinnerTeam 	= false;
	public bool		belongsToLoserTeam 		= false;
	public bool		belongsToLocalPlayerCharacterTeam = false;
	public int 		kills 					= 0;
	public int		deaths 					= 0;
	public int		assists 				= 0;
	public int 		score 					= 0;
	public int 		elo 					= 1500;
}
