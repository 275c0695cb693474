/// <summary>
/// Bit flags in the top byte (bits 24 to 26) that combine with OR without overlapping; None clears
/// all three.
/// </summary>
[System.Flags]
public enum tk2dTileFlags
{
	None	= 0x00000000,
	FlipX	= 0x01000000,
	FlipY	= 0x02000000,
	Rot90	= 0x04000000
}
