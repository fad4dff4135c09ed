namespace Analysis.Bricks.Algorithms
{
	/// <summary>
	/// Базовый класс линейных преобразований одномерных величин.
	/// Применяется в качестве укороченной формы линейной алгебры одномерных величин
	/// </summary>
	public class LinearTransform : UnitaryTransform<double>
	{
		protected double Scale = 1;
		protected double Offset;
		public override double Transform(double v)
		{
			return Scale * v + Offset;
		}
		/// <summary>
		/// Инициализация по переносу и масштабу
		/// </summary>
		/// <param name="scale">Масштаб (коэффициент преобразования)</param>
		/// <param name="offset">Перенос (постоянная составляющая преобразования)</param>
		public LinearTransform(double scale, double offset)
		{
			Scale = scale;
			Offset = offset;
		}

		/// <summary>
		/// Инициализация по двум точкам и их образом
		/// </summary>
		/// <param name="v1">Первый аргумент</param>
		/// <param name="t1">Образ первого аргумента</param>
		/// <param name="v2">Второй аргумент</param>
		/// <param name="t2">Образ второго аргумента</param>
		public LinearTransform(double v1, double t1, double v2, double t2)
		{
			// Fits t = Scale·v + Offset through the two points, e.g. (1,3) and (3,7) give Scale 2
			// and Offset 1.
			var dt = t2 - t1;
			var dv = v2 - v1;
			// Equal arguments cannot define a slope, so Scale becomes infinite and every transform
			// returns infinity or NaN.
			if (dv == 0)
			{
				Scale = double.PositiveInfinity;
				Offset = 0;
				return;
			}
			Scale = dt / dv;
			Offset = t1 - v1 * Scale;
		}
	}
}
