/*
 * Parses an underscore-separated model string into model, type and version fields, and declares
 * byte and integer enum constants for flow limits, power limits and remote-mode commands and
 * status codes.
 */
using System;

namespace DataMILEVIA
{
   public class CModelData
   {
	  public int ModelVersion;
	  public string Model = "";
	  public string ModelType = "";
	  /// <summary>
	  /// Splits on every underscore, so "AB_CD_3" gives Model "AB", ModelType "CD" and ModelVersion
	  /// 3; ModelVersion stays 0 when the third part is absent or not an integer.
	  /// </summary>
	  public CModelData(string sModelString)
	  {
		   string[] d = sModelString.Split('_');
		   Model = d[0].Trim();
		   if (d.Length > 1)
		   {
			   ModelType = d[1].Trim();
			   if ((d.Length > 2) && (int.TryParse(d[2], out int x))) ModelVersion = x;
		   }
		 
	  }
   }
}

namespace DataMILEVIA
{
	public enum FlowLimits_FE
	{
		MIN_FLOW = 200,
		MAX_FLOW = 1000,
	}
   public enum FlowLimits_HA
   {
	   MIN_FLOW = 100,
	   MAX_FLOW = 1000,
   }
   public enum PowerLimits
   {
	   MIN = 30,
		/// <summary>
		/// Each maximum is an offset from MIN, so CP_MAX is 80, and NA_MAX is 14, which is below
		/// MIN.
		/// </summary>
		CP_MAX = MIN + 50,
		CD_CF_MAX = MIN + 100,
		CS_CV_MAX = MIN + 10,
		DD_MAX = MIN + 120,
		DI_MAX = MIN + 100,
		HD_MAX = MIN + 220,
		DM_MAX = MIN + 130,
		NA_MAX = MIN - 16,
   }
}

namespace DataMILEVIA
{
   public enum RemoteMode : byte
   {
	   OFF = 0X00,
	   ON = 0X01,
		UPDATE_MANUAL = 0x20,
		UPDATE_AUTOMATIC = 0x21,
   }
   public enum RemoteModeStatus : byte
   {
		OK_PROFILE = 0X10,
		WAITING_CONDITIONS = 0X11,
		OK_UPDATING = 0X20,
		COMPACTING_UPDATE_FILE = 0X21,
		INCORRECT_UPDATE_FILE = 0X22,
		INCORRECT_CRC_UPDATE_FILE = 0X23,
		INVALID_VERSION = 0X24,
		NOTHING =0xff,
   }
}
