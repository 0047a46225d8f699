/*
 * Applies one new crypto key to obscured ints, strings and floats together.
 */
using CodeStage.AntiCheat.ObscuredTypes;

public class AntiCheat
{
	public static void ChangeNewKey(ObscuredInt newVal)
	{
		ObscuredInt.SetNewCryptoKey(newVal);
		ObscuredString.SetNewCryptoKey(newVal.ToString());
		ObscuredFloat.SetNewCryptoKey(newVal);

	}

}
