/*
 * Names measure-control modes from two resource string arrays and tests for TLC; DEFAULT is OP.
 */
using System;

using IResourceBundleContext = TorneLor.bundle.IResourceBundleContext;

namespace FidoUniversal.jalroza.domain.id
{
	public sealed class IMeasureControlID
	{
		public const int OP = 0;
		public const int TLC = 1;

		public static readonly int? DEFAULT = Convert.ToInt32(OP);

		public static string getName(int? measureControlID, IResourceBundleContext bundle)
		{
			// The array index is the constant plus one: OP reads entry 1 and TLC reads entry 2.
			// Null or any other code keeps entry 0, which is read here through the OP constant.
			string result = bundle.getStringArray("IDX.MeasureControls", OP);
			if (measureControlID != null)
			{
				switch (measureControlID.Value)
				{
					case OP:
						result = bundle.getStringArray("IDX.MeasureControls", 1);
						break;
					case TLC:
						result = bundle.getStringArray("IDX.MeasureControls", 2);
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Same index scheme as getName, applied to the IDX.AuthorityMeasureControls array.
		/// </summary>
		public static string getAuthorityName(int? measureControlID, IResourceBundleContext bundle)
		{
			string result = bundle.getStringArray("IDX.AuthorityMeasureControls", OP);
			if (measureControlID != null)
			{
				switch (measureControlID.Value)
				{
					case OP:
						result = bundle.getStringArray("IDX.AuthorityMeasureControls", 1);
						break;
					case TLC:
						result = bundle.getStringArray("IDX.AuthorityMeasureControls", 2);
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Null gives false; only the TLC constant gives true.
		/// </summary>
		public static bool isTLCMeasure(int? measureControlID)
		{
			if (measureControlID == null)
			{
				return false;
			}

			int value = (int)measureControlID;
			return TLC == value;
		}
	}
}
