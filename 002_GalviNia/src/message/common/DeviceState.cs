/*
 * Holds a device cycle state: a cycle state value, head measure times, next cycle start and stop,
 * an unsent report count, and its samplers. Samplers live in two places. listSamplers is a map
 * keyed by nullable integers, tagged for IEncoder at Order 8 and paired with samplerMask.
 * listSimpleSamplers is a list excluded from IEncoder and filled one entry at a time by
 * pushSimpleSampler. cloneDeviceState builds a separate copy and passes every sampler through its
 * own cloneSampler.
 */
using System;
using System.Collections.Generic;

using TorneLor.utility;
using GalviNia.encode;
using GalviNia.encode.annotation;
using GalviNia.message.mask;


namespace GalviNia.message.common {
	



public class DeviceState {

	/// <summary>
	/// Declaration order differs from the Order values: cycleState comes first here but has Order
	/// 3, after the head measure times at Orders 1 and 2.
	/// </summary>
	[IEncoder(Order=3, DeviceType=IDeviceType.BYTE_TYPE)]
	private int? cycleState;

	[IEncoder(Order=1, DeviceType=IDeviceType.DATETIME_TYPE)]
	private DateTime? headCommonMeasure;

	[IEncoder(Order=2, DeviceType=IDeviceType.DATETIME_TYPE)]
	private DateTime? headIntensiveMeasure;
 
    /// <summary>
    /// listSamplers names samplerMask as its Mask, and samplerMask names listSamplers in MaskOf.
    /// Both links are plain strings, so renaming either field without editing them leaves a name
    /// that matches no field.
    /// </summary>
    [IMapEncoder(Value=typeof(SamplerState), Mask="samplerMask")]
	[IEncoder(Order=8)]
    private SortedMap<int?,SamplerState> listSamplers;

    [IEncoder(Exclude=true)]
    private List<SamplerState> listSimpleSamplers;

 	[IEncoder(Order=4, DeviceType=IDeviceType.DATETIME_TYPE)]
	private DateTime? nextCycleStart;

	[IEncoder(Order=5, DeviceType=IDeviceType.DATETIME_TYPE)]
	private DateTime? nextCycleStop;

	/// <summary>
	/// samplerMask has one attribute per encoder, all with JniDependentBits. Bits is 16 under
	/// IEncoder16 and IEncoder but 8 under IEncoderP. IEncoderP and IEncoder use INT8_TYPE, while
	/// IEncoder16 uses UINT_TYPE.
	/// </summary>
	[IEncoder16(Order=7, DeviceType=IDeviceType.UINT_TYPE, Bits=16, JniDependentBits=true, MaskOf="listSamplers")]
	[IEncoderP(Order=7, Bits=8, JniDependentBits=true, MaskOf="listSamplers", DeviceType=IDeviceType.INT8_TYPE)]
	[IEncoder(Order=7, DeviceType=IDeviceType.INT8_TYPE, Bits=16, JniDependentBits=true, MaskOf="listSamplers")]
	private int? samplerMask;

	[IEncoder(Order=6, DeviceType=IDeviceType.UINT_TYPE)]
	private int? unsentReports;




	public virtual DateTime? HeadCommonMeasure {
        get
        {
            return headCommonMeasure;
        }
        set
        {
            this.headCommonMeasure = value;
        }
    }


    public virtual DateTime? HeadIntensiveMeasure {
        get
        {
            return headIntensiveMeasure;
        }
        set
        {
            this.headIntensiveMeasure = value;
        }
    }


    public virtual int? CycleState {
        get
        {
            return cycleState;
        }
        set
        {
            this.cycleState = value;
        }
    }


    public virtual DateTime? NextCycleStart {
        get
        {
            return nextCycleStart;
        }
        set
        {
            this.nextCycleStart = value;
        }
    }


    public virtual DateTime? NextCycleStop {
        get
        {
            return nextCycleStop;
        }
        set
        {
            this.nextCycleStop = value;
        }
    }


    public virtual int? SamplerMask {
        get
        {
            return samplerMask;
        }
        set
        {
            this.samplerMask = value;
        }
    }


    public virtual SortedMap<int?,SamplerState> ListSamplers {
        get
        {
            return listSamplers;
        }
        set
        {
            this.listSamplers = value;
        }
    }


    public virtual int? UnsentReports {
        get
        {
            return unsentReports;
        }
        set
        {
            this.unsentReports = value;
        }
    }


    public virtual List<SamplerState> ListSimpleSamplers {
        get
        {
            return listSimpleSamplers;
        }
        set
        {
            this.listSimpleSamplers = value;
        }
    }



	
	public virtual bool hasSamplers() {
		// Looks only at listSamplers, so a state that holds just simple samplers returns false.
		return (listSamplers!=null && listSamplers.Count > 0);
	}
	
	public virtual void pushSimpleSampler(SamplerState sampler) {
		// The list is created on the first push, so listSimpleSamplers stays null until then. A
		// null sampler is added as it is.
		if (this.listSimpleSamplers==null) {
			this.listSimpleSamplers = new List<SamplerState>();
		}
		listSimpleSamplers.Add(sampler);
	}

    
    /// <summary>
    /// A DateTime? field that is null is copied to the clone as null.
    /// </summary>
    public virtual DeviceState cloneDeviceState() {
    	DeviceState clone = new DeviceState();
    	clone.CycleState = cycleState;
    	// Each date is rebuilt from its Ticks. The copy keeps the same tick count, but the Ticks
    	// constructor gives it DateTimeKind.Unspecified whatever the source kind was.
    	clone.HeadCommonMeasure = headCommonMeasure.HasValue ? new DateTime(headCommonMeasure.Value.Ticks) : (DateTime?)null;
    	clone.HeadIntensiveMeasure = headIntensiveMeasure.HasValue ? new DateTime(headIntensiveMeasure.Value.Ticks) : (DateTime?)null;
    	clone.NextCycleStart = nextCycleStart.HasValue ? new DateTime(nextCycleStart.Value.Ticks) : (DateTime?)null;
    	clone.NextCycleStop = nextCycleStop.HasValue ? new DateTime(nextCycleStop.Value.Ticks) : (DateTime?)null;
    	clone.SamplerMask = samplerMask;
    	clone.UnsentReports = unsentReports;
		// A null or empty map is not copied, so the clone's ListSamplers stays null rather than
		// becoming an empty map. Keys are reused as they are, and every value goes through
		// cloneSampler, so a null value in the map throws.
		if (listSamplers!=null && listSamplers.Count > 0) {
			SortedMap<int?,SamplerState> xs = new SortedMap<int?, SamplerState>();
		    foreach (KeyValuePair<int?,SamplerState> pair in listSamplers){
		        int? key = pair.Key;
		        SamplerState value = pair.Value;
		        xs[key]=value.cloneSampler();
		    }
        	clone.ListSamplers = xs;
		}
		// The simple list follows the same rule: an empty source list leaves the clone's list
		// null, and each entry is cloned separately.
		if (listSimpleSamplers!=null && listSimpleSamplers.Count > 0) {
			List<SamplerState> list = new List<SamplerState>();
			foreach (SamplerState state in listSimpleSamplers) {
				list.Add(state.cloneSampler());
			}
			clone.ListSimpleSamplers = list;
		}        
        return clone;
    }

}

}
