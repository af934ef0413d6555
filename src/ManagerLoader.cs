/*
 * Builds the persistent "Managers" hierarchy once, moves the localization manager under it and
 * picks the UI language. A saved language option wins. Otherwise the device culture is used, with
 * any Chinese system language forced to Simplified, and the choice is written back to
 * OptionManager. English is the fallback and is not saved.
 */
using UnityEngine;
using SmartLocalization;


public class ManagerLoader : MonoBehaviour {
	
	#region Unity Event Method
	
	void Awake(){
		
		// The lookup by name is the only guard against duplicates, and it works because the new
		// instance is renamed below; an unrenamed instance would carry Unity's "(Clone)" suffix
		// and never match.
		GameObject _go=GameObject.Find("Managers");
		if(_go==null)
		{
			Transform _managers=GameObject.Instantiate(managersPrefabe);
			_managers.name="Managers";
			_managers.GetComponentInChildren<OutLog>().Init();
			
			
			LanguageManager _lanManager=LanguageManager.Instance;
			
			// Making the localization manager a child of Managers puts it under the same root as
			// the other managers.
			LanguageManager.FindObjectOfType<LanguageManager>().transform.parent=_managers;
			
			SelectLanguageManagerLanguage();
		}
		
	}

	#endregion
	
	#region 

	void SelectLanguageManagerLanguage(){
		
		if(OptionManager.Instance.IsLanguageSelected){

			string _lan=OptionManager.Instance.Language.ToString();
			// The option enum uses underscores for the Chinese variants, so those two are mapped
			// to the hyphenated codes the localization manager takes. Every other enum name is
			// passed through as the language code.
			if(_lan=="zh_cht")
			{
				LanguageManager.Instance.ChangeLanguage("zh-CHT");
			}
			else if(_lan=="zh_chs")
			{
				LanguageManager.Instance.ChangeLanguage("zh-CHS");
			}
			else
			{
				LanguageManager.Instance.ChangeLanguage(_lan);
			}
			
		}
		else{
			
			SmartCultureInfo _cul=LanguageManager.Instance.GetDeviceCultureIfSupported();

			// This check runs after the device-culture lookup and replaces its result, so every
			// Chinese variant, Traditional included, ends up as zh-CHS.
			if(Application.systemLanguage==SystemLanguage.Chinese||
								Application.systemLanguage==SystemLanguage.ChineseSimplified||
								Application.systemLanguage==SystemLanguage.ChineseTraditional)
			{
				_cul=new SmartLocalization.SmartCultureInfo("zh-CHS","Chinese Simplified","Chinese",false);
			}
			
			if(_cul!=null)
			{
				LanguageManager.Instance.ChangeLanguage(_cul.languageCode);
				
				string _lan=_cul.languageCode;
				Debug.Log ("ManagerLoader.SelectLanguageManagerLanguage: " + _lan);
				if (_lan == "zh-CHS" || _lan == "zh-Hans")
				{
					OptionManager.Instance.Language = OptionManager.LanguageModeType.zh_chs;
				}
				else
				{
					// Enum.Parse ignores case here, so a code such as "en" must match a
					// LanguageModeType member by name. A code with no matching member makes
					// Enum.Parse throw an ArgumentException.
					OptionManager.Instance.Language=(OptionManager.LanguageModeType)System.Enum.Parse(typeof(OptionManager.LanguageModeType),_lan,true);
				}
			}
			else{
				// The fallback does not set OptionManager.Language, so detection runs again on the
				// next start.
				LanguageManager.Instance.ChangeLanguage("en");
				
			}
			
			
		}
		
		
		
		
		
	}
	
	#endregion
	#region Private Field
	
	[SerializeField]
	private Transform managersPrefabe;
	#endregion
}
