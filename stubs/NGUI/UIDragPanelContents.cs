// Stands in for NGUI's UIDragPanelContents (forwards drags on a widget to its draggable panel); drags are not simulated here.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
}
