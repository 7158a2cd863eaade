#region Using Directives

using System;
using System.Security.Cryptography;

#endregion

namespace Cryptography
{
	//
	// Summary:
	//     Provides methods for Secure Remote Password authentication. This enables strong
	//     mutual authentication using a password as a shared secret.
	[Serializable]
	public class SecureRemotePassword
	{
		[Serializable]
		public class SRPParameters
		{
			/// <summary>
			/// Used by RandomNumber() as a byte count, so each secret value is 32 random bytes (256
			/// bits).
			/// </summary>
			public const uint KeyLength = 32u;

			public SRPParameters()
			{
			}

			public enum SRPVersion
			{
				SRP6 = 0,
				SRP6a
			}

			public SRPVersion AlgorithmVersion;

			public bool CaseSensitive;

			// Returns a new set of default parameters.
			static public SRPParameters Defaults
			{
				// Each read builds a new instance, so changing one session's parameters never
				// affects another's.
				get { return new SRPParameters(); }
			}

			//Generators for SRP-6 are usually small numbers, since this
			//allows far faster exponentiation.
			static readonly BigInteger s_generator = new BigInteger(7);

			static readonly BigInteger s_modulus = new BigInteger("894B645E89E1535BBDAD5B8B290650530801B18EBFBF5E8FAB3C82872A3E9BB7", 16);

			public BigInteger Modulus
			{
				get { return s_modulus; }
			}

			public BigInteger Generator
			{
				get { return s_generator; }
			}

			//Cryptographic Random Number Generator used to generate salt for hashing
			public static System.Security.Cryptography.RandomNumberGenerator RandomGenerator = new RNGCryptoServiceProvider();

			[NonSerialized]
			public static readonly System.Security.Cryptography.HashAlgorithm Hash = new SHA256Managed();
		};

		public SecureRemotePassword(SRPParameters parameters)
		{
			m_srpParams = parameters;
		}
		public SecureRemotePassword() : this(SRPParameters.Defaults) { }

		public SecureRemotePassword(string username, string credentials, SRPParameters parameters)
		{
			// When not case sensitive the user name is upper-cased before storing. Both sides must
			// apply the same rule or the hashes differ.
			if (!parameters.CaseSensitive)
			{
				username = username.ToUpper();
			}
			this.m_srpParams = parameters;
			this.Username = username;
			this.Credentials = credentials;
			this.ServerProofValid = false;
		}
		public SecureRemotePassword(string username, string credentials) : this(username, credentials, SRPParameters.Defaults) { }

		//
		// Summary:
		//     Stores the parameters that are passed around for the duration of the SRP session.
		public SRPParameters Parameters
		{
			get { return m_srpParams; }
			set { this.m_srpParams = value; }
		}

		//
		// Summary: Gets or sets the user name
		public string Username { get; set; }

		//
		// Summary:
		//     [Client Only] Gets the calculated proof to sent to the server.
		public BigInteger ClientSessionKeyProof_M
		{
			// M = H(A, B, S). It is recomputed on every read, so B, Salt and Credentials must be
			// set first, and the peer must hash in the same order.
			get { return Hash(PublicEphemeralValueA, this.PublicEphemeralValueB, this.SessionKeyRaw); }
		}

		//
		// Summary: Gets the calculated proof to check against the client's proof message.
		public BigInteger ServerSessionKeyProof_H
		{
			// H = H(A, M, S). It depends on M, so it needs everything M needs.
			get { return Hash(this.PublicEphemeralValueA, this.ClientSessionKeyProof_M, this.SessionKeyRaw); }
		}

		//
		// Summary: Generates a cryptographically random number
		public static BigInteger RandomNumber()
		{
			return RandomNumber((uint)SRPParameters.KeyLength);
		}

		public BigInteger Modulus
		{
			get { return Parameters.Modulus; }
		}

		public BigInteger Generator
		{
			get { return Parameters.Generator; }
		}

		//
		// Summary:
		//     Gets the positive multiplier value
		public BigInteger Multiplier
		{
			get
			{
				// SRP6 uses the fixed multiplier k = 3; any other version derives k = H(N, g).
				if (Parameters.AlgorithmVersion == SRPParameters.SRPVersion.SRP6)
				{
					return 3;
				}
				else
				{
					return Hash(Modulus, Generator);
				}
			}
		}

		//
		// Summary: Gets or sets the password used as the shared secret
		public string Credentials { get; set; }

		//
		// Summary: Stores a cryptographic salt value used to affect the SessionKey
		public BigInteger Salt { get; set; }

		//
		// Summary:
		//     [Server Only] Set with the calculated proof message sent from the client.
		//     After setting this the caller should check ServerProofValid to determine
		//     if the client's proof is valid
		public BigInteger ServerProof { get; set; }

		private BigInteger m_credentialsHash;

		//
		// Summary:
		//     Gets the hash of the salt and the password
		public BigInteger CredentialsHash
		{
			get
			{
				// Cached on the first read. Salt and Credentials must be set before then, because
				// later changes are not picked up.
				if (m_credentialsHash == null)
				{
					m_credentialsHash = Hash(this.Salt, this.Credentials);
				}
				return m_credentialsHash;
			}
		}

		/// <summary>
		/// Each instance draws its own secret a when constructed. Only A = g^a is derived from it.
		/// </summary>
		readonly BigInteger m_secretEphemeralValueA = RandomNumber();
		BigInteger m_publicEphemeralValueA;

		//
		// Summary:
		//     Gets the first ephemeral value sent to the server (where A = g^a (mod N))
		public BigInteger PublicEphemeralValueA
		{
			get
			{
				// Computed once and cached, so A stays the same for the whole session.
				if (m_publicEphemeralValueA == null)
				{
					m_publicEphemeralValueA = Generator.modPow(m_secretEphemeralValueA, Modulus);
				}
				return m_publicEphemeralValueA;
			}
		}

		//
		// Summary:
		//     Gets or sets B as provided by the server. From the client's perspective this the public
		//     ephemeral value sent from the server. Again, set by the caller. (where B = kv + g^b (mod N))
		public BigInteger PublicEphemeralValueB { get; set; }

		//
		// Summary:
		//     [Client Only] Returns the `u` parameter, the hash of A and B
		public BigInteger ScramblingParameter
		{
			get { return Hash(PublicEphemeralValueA, PublicEphemeralValueB); }
		}

		//
		// Summary:
		//     Gets the raw session key (S = (B - kg^x) ^ (a + u * x) (mod N))
		public BigInteger SessionKeyRaw
		{
			get
			{
				// S is cached on the first read. B, Salt and Credentials must already be set,
				// since reading earlier fixes a wrong key.
				if (m_sessionKey == null)
				{
					BigInteger bigintTemp = this.PublicEphemeralValueB - (this.Multiplier * this.Generator.modPow(CredentialsHash, Modulus));
					bigintTemp = bigintTemp.modPow(this.m_secretEphemeralValueA + this.ScramblingParameter * this.CredentialsHash, Modulus);
					// Adds N until the value is non-negative, so the stored key is never negative.
					while (bigintTemp < 0)
						bigintTemp += Modulus;
					m_sessionKey = bigintTemp;
				}
				return m_sessionKey;
			}
		}

		public BigInteger SessionKey
		{
			get
			{
				// Hashes the byte form of S on every read; nothing is cached here.
				byte[] hash = SessionKeyRaw.getBytes();
				return Hash(hash);
			}
		}



		private BigInteger m_sessionKey;

		//
		// Summary:
		//     [Both] Calculates the hash of the given parameters
		public BigInteger Hash(params HashUtilities.HashDataBroker[] brokers)
		{
			return HashUtilities.HashToBigInteger(Cryptography.SecureRemotePassword.SRPParameters.Hash, brokers);
		}

		//
		// Summary: Generates a cryptographically random number of the given size
		public static BigInteger RandomNumber(uint size)
		{
			byte[] bytes = new byte[size];
			SRPParameters.RandomGenerator.GetBytes(bytes);

			// Forces the first byte to be non-zero, so the result can never be zero.
			if (bytes[0] == 0)
				bytes[0] = 1;

			return new BigInteger(bytes);
		}

		//
		// Summary:
		//     [Server Only] Returns the outcome of the client's proof
		public bool ServerProofValid
		{
			// Compared afresh on each read; the setter stores nothing.
			get { return ServerProof == ServerSessionKeyProof_H; }
			set { }
		}

		SRPParameters m_srpParams = SRPParameters.Defaults;
	}
}
