/// <summary>
/// A contract for encoding blocks of input into blocks of output, using a supplied random number
/// generator.
/// </summary>
internal interface IBlockEncoder
{
	int GetInputBlockSize();

	int GetOutputBlockSize();

	int EncodeBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, System.Security.Cryptography.RandomNumberGenerator random);
}
