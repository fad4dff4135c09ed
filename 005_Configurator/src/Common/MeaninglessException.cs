/*
 * Serializable exception that carries no message, inner exception or data.
 */
using System;
using Gardalor.Util;

namespace Configurator.Common
{
	[Serializable]
	public class MeaninglessException : ApplicationException
	{
		public MeaninglessException()
		{
		}
	}

}
