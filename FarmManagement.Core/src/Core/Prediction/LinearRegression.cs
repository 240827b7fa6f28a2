/*
 * Fits a least-squares straight line to paired times and values. It returns the value the line
 * gives at a chosen time together with R squared. Each call to GetPrediction refits from the
 * current lists, so points added after construction are included.
 */
namespace FarmManagement.Core.Prediction
{
	public class LinearRegression
	{
		public List<double> TimeIndexes { get; set; } = new List<double>();
		public List<double> Values { get; set; } = new List<double>();

		public bool CanBeNegative { get; set; }

        public LinearRegression(
            IEnumerable<double> timeValues,
            IEnumerable<double> values)
        {
            TimeIndexes.AddRange(timeValues);
            Values.AddRange(values);
        }

        public LinearRegression() { }

        /// <summary>
        /// Return the value at timePrediction and the Rsquared
        /// </summary>
        /// <param name="timePrediction"></param>
        /// <returns></returns>
        public (double, double) GetPrediction(double timePrediction)
		{
			// Lists of different lengths throw before any fitting.
			if(TimeIndexes.Count() != Values.Count())
			{
				throw new Exception("Input values should be with the same length.");
			}

			GetSlopeAndIntercept(out double rSquared, out double yIntercept, out double slope);

			double value = slope * timePrediction + yIntercept;

			// Unless negatives are allowed, a prediction below zero is clamped to 0; R squared is
			// not changed.
			if(!CanBeNegative)
			{
				value = Math.Max(0, value);
			}

			return (value, rSquared);
		}

		// https://stats.stackexchange.com/questions/207229/how-does-r2-the-coefficient-of-determination-degrade-as-the-number-of-paramet
		// https://www.ncss.com/wp-content/themes/ncss/pdf/Procedures/NCSS/One_Variable_Linear_Regression.pdf
        private void GetSlopeAndIntercept(
            out double rSquared,
            out double yIntercept,
            out double slope)
        {
            double[] xData = TimeIndexes.ToArray();
            double[] yData = Values.ToArray();

            double sumOfX = 0;
            double sumOfX2 = 0;
            double sumOfY = 0;
            double sumOfY2 = 0;
            double sumOfXy = 0;

            for (int i = 0; i < xData.Length; i++)
            {
                var x = xData[i];
                var y = yData[i];
                sumOfXy += (x * y);
                sumOfX += x;
                sumOfY += y;
                sumOfX2 += (x * x);
                sumOfY2 += (y * y);
            }

            int n = xData.Length;
            // ssX is the sum of squared deviations of x from its mean. With no points, or all
            // times equal, it is 0 or NaN, and the slope becomes NaN or infinite instead of
            // throwing.
            double ssX = sumOfX2 - ((sumOfX * sumOfX) / n);
            double sxy = n * sumOfXy - (sumOfX * sumOfY);
            // This is the product of the two n-scaled variances. When all values are equal it is
            // 0, so r, and with it R squared, comes out NaN even though the slope is 0.
            double denominator = ((n * sumOfX2) - (sumOfX * sumOfX)) * ((n * sumOfY2) - (sumOfY * sumOfY));
            // ssXY is the joint deviation of x and y. For points (0,1), (1,3), (2,5): ssXY = 13 −
            // 27/3 = 4 and ssX = 5 − 9/3 = 2, so the slope is 2. The intercept is 3 − 2·1 = 1, and
            // the prediction at time 3 is 7.
            double ssXY = sumOfXy - (sumOfX * sumOfY) / n;
            double xAvg = sumOfX / n;
            double yAvg = sumOfY / n;

            // Pearson's r from raw sums. For the same points, sxy = 39 − 27 = 12 and the
            // denominator is 6·24 = 144, so r = 12/12 = 1 and R squared is 1.
            var r = sxy / Math.Sqrt(denominator);

            rSquared = r * r;
            yIntercept = yAvg - (ssXY / ssX) * xAvg;
            slope = ssXY / ssX;
        }
	}
}
