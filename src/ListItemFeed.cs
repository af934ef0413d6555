/*
 * Common base for kill-feed and text-feed rows; it declares no members of its own.
 */
using UnityEngine;

public class ListItemFeed : MonoBehaviour
{

}
