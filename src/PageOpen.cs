/*
 * Opens fixed web or store addresses with Application.OpenURL, one per public method. Each address
 * sits in a serialized field that can be changed per object in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;


	public class PageOpen : MonoBehaviour
	{
        [SerializeField]
        private string requestYoutube = "https://www.youtube.com/feed/subscriptions";

        [SerializeField]
        private string requestiOS = "https://itunes.apple.com/cn/app/id1253342277";

        [SerializeField]
        private string pageiOS = "https://itunes.apple.com/cn/app/id1253342277";

        [SerializeField]
        private string pageAndroid = "market://details?id=com.renvevo.citywatch";

        public void OpenYoutube()
        {
            Application.OpenURL(requestYoutube);
        }

        public void OpenMarketPage()
        {
            // Picks the store page by runtime platform; on any other platform, the editor
            // included, nothing opens.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                OpeniOS();
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                OpenAndroid();
            }
        }

        public void OpeniOS()
        {
            Application.OpenURL(pageiOS);
        }

        public void OpeniOSReview()
        {
            // Uses requestiOS, a field separate from pageiOS even though both start with the same
            // value.
            Application.OpenURL(requestiOS);
        }

        public void OpenAndroid()
        {
            Application.OpenURL(pageAndroid);
        }
    }
