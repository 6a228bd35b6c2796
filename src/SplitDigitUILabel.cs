/*
 * Writes single digits into a fixed row of labels, one label per index.
 */
using UnityEngine;

public class SplitDigitUILabel : MonoBehaviour
{
	[SerializeField] private UILabel[] _digits;
	private string[] _digitTable = {"0","1","2","3","4","5","6","7","8","9"};

	public void Set(int index, int digit)
	{
		// An index past the last label is ignored; digit must be in the range 0 to 9.
		if (index < _digits.Length)
		{
			_digits[index].text = _digitTable[digit];
		}
	}

	public int DigitLength
	{
		get
		{
			return _digits.Length;
		}
	}
}
