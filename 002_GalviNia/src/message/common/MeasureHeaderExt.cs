/*
 * Extends MeasureHeader with Id and Unit. Both are excluded from IEncoder and given IEncoderP
 * Orders 10 and 11, so the IEncoder layout stays that of MeasureHeader.
 */
using GalviNia.encode;
using GalviNia.encode.annotation;
namespace GalviNia.message.common
{

	public class MeasureHeaderExt : MeasureHeader
	{
	
	
		[IEncoder(Exclude = true), IEncoderP(Order = 10, DeviceType = IDeviceType.UINT_TYPE)]
		private int? id = null;
		
		public virtual int? Id
		{
			get{
				return this.id;
			}
			set{
				this.id = value;
			}
		}




		[IEncoder(Exclude = true), IEncoderP(Order = 11, DeviceType = IDeviceType.UINT_TYPE)]
		private int? unit = null;
		
		public virtual int? Unit
		{
			get{
				return unit;
			}
			set{
				this.unit = value;
			}
		}
	}
}
