using UnityEngine;
using GGUtil;

// just sits here as the component reference breaks things
public class StaticItemReplacer : MonoBehaviour
{
}
