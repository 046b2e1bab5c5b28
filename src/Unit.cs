namespace EltaVik.SigmaDrawerUtil
{
	public class Unit
	{
		/// <summary>
		/// The values are indexes into Millimetres; reordering them changes what stored integers
		/// mean.
		/// </summary>
		public enum EType
		{
			UNIT_KM,
			UNIT_M,
			UNIT_DM,
			UNIT_CM,
			UNIT_MM,
			UNIT_SECOND,
			UNIT_MS,
			UNIT_FOOT,
			UNIT_INCH,
			UNIT_MILE,
			UNIT_YARD,
			UNIT_SEA_MILE,
			UNIT_RUSSIAN_MILE,  // 俄国浬
			UNIT_RUSSIAN_UNIT_OF_LENGTH,  // 俄国长度单位 1Arshin (俄文：Ap шиh) = 0.7112 米 = 0.839 码 = 28 英寸
			UNIT_JAPANESE_MILE, // 日本里
			UNIT_JAPANESE_FOOT, // 日本尺
			UNIT_DEGREE,		// 度
			UNIT_DMS,           // 度分秒
			UNIT_MINUTE ,       // 分
			UNIT_RADIAN ,       // 弧度
			UNIT_GRAD           // 百分度

		}

		/// <summary>
		/// The default of 100 ms per cm makes a millisecond 0.1 mm and a second 100 mm.
		/// </summary>
		public Unit()
		{
			msPerCM = 100.0;
		}


		/// <summary>
		/// Casts the raw integer unchecked; numbers outside the enum fall to the default of 1.
		/// </summary>
		public double Millimetres(int unit)
		{
			return Millimetres((EType)unit);
		}

		public double Millimetres(EType unit)
		{
			switch (unit)
			{
				case EType.UNIT_MM: return 1.0;
				case EType.UNIT_CM: return 10.0;
				case EType.UNIT_DM: return 100.0;
				case EType.UNIT_M: return 1000.0;
				case EType.UNIT_KM: return 1000000.0;
				// Time units map to paper length through msPerCM: 1 ms is 10 / msPerCM mm.
				case EType.UNIT_SECOND:
					return 10000.0 / msPerCM;
				case EType.UNIT_MS:
					return 10.0 / msPerCM;
				case EType.UNIT_FOOT: return 304.8;
				case EType.UNIT_INCH: return 25.4;
				case EType.UNIT_MILE: return 1609000.0;
				case EType.UNIT_YARD: return 914.4;
				case EType.UNIT_SEA_MILE: return 1852000.0;
				case EType.UNIT_RUSSIAN_MILE:
					return 1066800.0;   // 俄国浬
										// 俄国长度单位 1Arshin (俄文：Ap шиh) = 0.7112 米 = 0.839 码 = 28 英寸
				case EType.UNIT_RUSSIAN_UNIT_OF_LENGTH:
					return 711.2;
				case EType.UNIT_JAPANESE_MILE:
					return 3927300.0;   // 日本里
				case EType.UNIT_JAPANESE_FOOT:
					return 303.0;   // 日本尺
				// Angle units are not lengths and convert with a factor of 1.
				default: return 1.0;
			}
		}
		public double Millimetres(double data, EType unit)
		{
			return data * Millimetres(unit);
		}
		public double Meter(double data, EType unit)
		{
			// Example: 3 feet → 914.4 mm → 0.9144 m.
			return Millimetres(data, unit) * 0.001;
		}
		public double Meter(EType unit)
		{
			return Millimetres(unit) * 0.001;
		}
		/// <summary>
		/// 返回毫秒/厘米
		/// </summary>
		/// <returns></returns>
		public double GetMillisecondPerCM()
		{
			return msPerCM;
		}
		double msPerCM;
	}
}
