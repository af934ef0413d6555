/*
 * Shows one backdrop, chosen at random on Start, and disables the others.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIViewBackdrop : MonoBehaviour
{
	#region member var

    [SerializeField] private List<Image> backdrops;

	#endregion

	#region MonoBehaviour method

    void Start()
    {
        // The upper bound is exclusive, so the index runs 0 to Count-1; an empty list leaves
        // nothing to enable.
        int selectedImageIndex = Random.Range(0, backdrops.Count);

        for (int i = 0; i < backdrops.Count; i++)
        {
            if (i == selectedImageIndex)
            {
                backdrops[i].enabled = true;
            }
            else
            {
                backdrops[i].enabled = false;
            }
        }
    }

	#endregion
}
