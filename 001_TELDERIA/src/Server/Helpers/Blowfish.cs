using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace TELDERIA.Server.Helpers
{
	/// <summary>
	/// Blowfish над BlowfishEngine: шифрует/расшифровывает массив на месте целыми 8-байтными блоками (режим ECB, каждый блок отдельно).
	/// Хвост короче блока не трогается; вызывающий дополняет данные до кратной 8 длины.
	/// </summary>
	public class Blowfish
	{
		private readonly KeyParameter key;

		public Blowfish(byte[] key)
		{
			this.key = new KeyParameter(key);
		}

		public void Encipher(byte[] data)
		{
			Process(data, true);
		}

		public void Decipher(byte[] data)
		{
			Process(data, false);
		}

		private void Process(byte[] data, bool encrypt)
		{
			BlowfishEngine engine = new BlowfishEngine();
			engine.Init(encrypt, key);
			for (int i = 0; i + 8 <= data.Length; i += 8)
				engine.ProcessBlock(data, i, data, i);
		}
	}
}
