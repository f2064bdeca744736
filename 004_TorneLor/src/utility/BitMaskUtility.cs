namespace TorneLor.utility
{
	/// <summary>
	/// <para>Classe utilitario para organizar metricas de bits setados dentro de um inteiro.
	/// Cada posicao do bit no inteiro esta no lugar do bit npesimo setado pelo comando do sistema:Integer.toBinaryString.
	/// Para organizar os bits no contexto, eh necessario mais duas mascaras de controle: 
	/// - SUCCESS:Indica que os bits da mascara no contexto atingiram a META dentro do DESEJADO
	/// - FAILURE:Indica que os bits da mascara no contexto atingiram a META dentro do PESADELO
	/// Todas as operacoes dessa classe abordam o problema de integracao desse contexto.
	/// Ex: Exemplo de mascaras de controle de curso.
	/// a) Vc deseja atingir o valor ao bit mais significativo 42 para seu objetivo.
	/// b) Seu objetivo ao atingir o bit 42 eh monitorar o bit 45 para nao tomar prejuizo.
	/// 
	/// CursoSuccessMask = 0 -> 00000000000000000000000000 000000
	/// CursoPnLearnMask = 1 -> 00000000000000000000000000 000001
	/// CursoStopLearnMask = 1 -> 00000000000000000000000000 000001
	/// CursoSuccessMask = CursoPnLearnMask -> 00000000000000000000000000 101010
	/// CursoStopLearnMask = CursoPnLearnMask -> 00000000000000000000000000 100000
	/// CursoSuccess = CursoSuccessMask & CursoPnLearnMask -> 00000000000000000000000000 101010
	/// CursoFailure = CursoStopLearnMask & CursoPnLearnMask -> 00000000000000000000000000 100000
	/// </para>
	/// </summary>
	public sealed class BitMaskUtility
	{
		public const int STATE_UNKNOWN = 0;
		public const int STATE_SUCCESS = 1;
		public const int STATE_FAILURE = 2;
		public const int STATE_PENDING = 3;

		/// <summary>
		/// Verifica se pelo menos 1 bit do Mask foi setado na Complete.
		/// </summary>
		public static bool isAlmostOneBitSet(int bitmask, int completemask)
		{
			// True when at least one bit in bitmask is set; a zero bitmask always gives false.
			return (completemask & bitmask) != 0;
		}

		/// <summary>
		/// Verifica se TODOS 1 bit do Mask foram setados na Complete.
		/// </summary>
		public static bool areBitsSet(int bitmask, int completemask)
		{
			// A zero bitmask always gives true here.
			return (completemask & bitmask) == bitmask;
		}

		/// <summary>
		/// <para>Seta ou nao os bits informados da mask na completemask.</para>
		/// 
		/// <para>Ex: completemask = 00001001011
		///      mask         = 00000110101
		///      
		///      isSet = true
		///      resultado = 00001111111
		///      
		///      isSet = false
		///      resultado = 01001001010
		///      </para>
		/// </summary>
		public static int setBitSet(int bitmask, int completemask, bool set)
		{
			int resultado = completemask;
			if (set)
			{
				resultado |= bitmask;
			}
			else
			{
				// Clears only the bits in bitmask and leaves the rest of completemask as it was.
				resultado &= ~bitmask;
			}
			return resultado;
		}

		/// <summary>
		/// <para>Retorna o estado da mask informada descobrindo em qual complete mask ela esta.</para>
		/// 
		/// @return bitmask &amp; SUCCESS = STATE_SUCCESS; bitmask &amp; FAILURE = STATE_FAILURE; ELSE STATE_UNKNOWN
		/// </summary>
		public static int getState(int bitmask, int successCompleteMask, int failureCompleteMask)
		{
			int state = STATE_UNKNOWN;
			// Success is checked first, so a bit set in both masks reads as success; STATE_PENDING
			// is never returned.
			if (isAlmostOneBitSet(bitmask, successCompleteMask))
			{
				state = STATE_SUCCESS;
			}
			else if (isAlmostOneBitSet(bitmask, failureCompleteMask))
			{
				state = STATE_FAILURE;
			}
			return state;
		}

		/// <summary>
		/// <para>Retorna o bit mais significativo setado no inteiro.</para>
		/// </summary>
		public static int getMostSignificativeBitSet(int completemask)
		{
			int bit = 0;
			// Scans from bit 32 downward; 0 means no bit is set. For example, 37 gives 6.
			for (int i = 32; i > 0; i--)
			{
				if (areBitsSet(BitMask.getIntBit(i), completemask))
				{
					bit = i;
					break;
				}
			}
			return bit;
		}
	}
}
