// Stand-in for ZXing.Net.Mobile's scanning options: builds the real ZXing.Net MultiFormatReader from them.
using System.Collections.Generic;
using ZXing;

namespace ZXing.Mobile
{
	public partial class MobileBarcodeScanningOptions
	{
		public List<BarcodeFormat> PossibleFormats { get; set; }
		public bool? TryHarder { get; set; }
		public bool? TryInverted { get; set; }
		// Set by the app; its reader does its own frame timing.
		public bool UseNativeScanning { get; set; }
		public int DelayBetweenAnalyzingFrames { get; set; }
		public int InitialDelayBeforeAnalyzingFrames { get; set; }
		public int DelayBetweenContinuousScans { get; set; }

		public MultiFormatReader BuildMultiFormatReader()
		{
			var hints = new Dictionary<DecodeHintType, object>();
			if (TryHarder == true)
				hints[DecodeHintType.TRY_HARDER] = true;
			if (TryInverted == true)
				hints[DecodeHintType.ALSO_INVERTED] = true;
			if (PossibleFormats?.Count > 0)
				hints[DecodeHintType.POSSIBLE_FORMATS] = PossibleFormats;
			return new MultiFormatReader { Hints = hints };
		}
	}
}
