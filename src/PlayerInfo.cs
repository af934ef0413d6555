/*
 * Plain data holders for a player profile and a device snapshot. PlayerProfileInfo also turns its
 * raw avatar JSON into HeroModel entries by matching against ServerNetworkManager.HeroList, so
 * that list must be loaded before ParseAvatars is called.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class PlayerProfileInfo{
	public int 			id;
	public string 		uuid;
	
	public int 			level;
	public int 			experiences;
	public int 			maxExp;
	
	public int 			coins;
	public int 			boxes;
	
	public string		nickname;
	public string		loginType;
	public List<HeroModel> avatars;
	
	public LitJson.JsonData _avatarsJson;
	

	/// <summary>
	/// Leaves an empty list when the hero list or the JSON array is empty. Each entry's "name" is
	/// matched against heroID, unmatched entries are skipped and repeats are kept; for example
	/// names [a, x, a] with x unknown give [a, a].
	/// </summary>
	public void ParseAvatars(){
		
		if(ServerNetworkManager.Instance.HeroList==null||ServerNetworkManager.Instance.HeroList.Count<=0)
		{
			avatars=new List<HeroModel>();
			return;
		}		
		
		if(_avatarsJson==null||!_avatarsJson.IsArray||_avatarsJson.Count<=0)
		{
			avatars=new List<HeroModel>();
			return;
		}
		else
		{
			List<HeroModel> _avatars=new List<HeroModel>();
			for(int i=0;i<_avatarsJson.Count;i++)
			{
				JsonData _json=_avatarsJson[i];
				
				string _heroID=_json["name"].ToString();
				HeroModel _hero=ServerNetworkManager.Instance.HeroList.Find(w=>w.heroID==_heroID);
				
				if(_hero!=null)
				{
					
					_avatars.Add(_hero);
				}		
				
			}
			
			avatars=_avatars;	
			
		}
		
		
	}
}
public class PlayerDeviceInfo{
	public string 		uuid;
	public string 		device_model;
	public string 		device_name;
	public string 		fake_uuid;
	public string 		os;
	public string 		family;
	public string 		platform;
}
