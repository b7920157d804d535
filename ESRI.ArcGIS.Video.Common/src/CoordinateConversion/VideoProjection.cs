/*
 * Builds a planar projective transform between video and map coordinates from four matching point
 * pairs, and converts points with it in either direction. The constructor solves two linear
 * systems with eight unknowns each, one per direction. Each is solved by filling an 8x8 matrix
 * with two rows per point pair, inverting it and multiplying by the stacked target coordinates.
 * The resulting coefficient vectors are only read afterwards by the conversion methods, which
 * apply x' = (c0 x + c1 y + c2) / (c6 x + c7 y + 1) and y' = (c3 x + c4 y + c5) / (c6 x + c7 y +
 * 1).
 */
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra;
using System.Windows;
using ESRI.ArcGIS.Geometry;
using Point = System.Windows.Point;

namespace ESRI.ArcGIS.Video.Common.CoordinateConversion
{
    public class VideoProjection
    {
        /// <summary>
        /// Eight unknown coefficients, matched by two equations (one for x, one for y) from each of
        /// four point pairs.
        /// </summary>
        private const int DIMENSION = 8;

        /// <summary>
        /// Coefficients c0..c7 for the video-to-map direction; the next field holds the
        /// map-to-video ones, which are solved separately rather than derived by inverting these.
        /// </summary>
        MathNet.Numerics.LinearAlgebra.Vector<double> coefficientsVideoToMap = new MathNet.Numerics.LinearAlgebra.Double.DenseVector(DIMENSION);
        MathNet.Numerics.LinearAlgebra.Vector<double> coefficientsMapToVideo = new MathNet.Numerics.LinearAlgebra.Double.DenseVector(DIMENSION);

        /// <summary>
        /// Points are paired by enumeration order, so the n-th video point must correspond to the
        /// n-th map point. If three of the four points in either set lie on one line, the 8x8
        /// system has no unique solution.
        /// </summary>
        public VideoProjection(ICollection<Point> videoPoints,
                                        ICollection<Point> mapPoints)
        {
            #region Check conditions of the method
            if (videoPoints == null || videoPoints.Count != 4)
            {
                throw new System.ArgumentException("videoPoints must contain 4 points.");
            }
            if (mapPoints == null || mapPoints.Count != 4)
            {
                throw new System.ArgumentException("mapPoints must contain 4 points.");
            } 
            #endregion

            //Generate the coefficients for video to map and map to video projections
            PopulateCoefficients(coefficientsVideoToMap, videoPoints, mapPoints);
            PopulateCoefficients(coefficientsMapToVideo, mapPoints, videoPoints);
        }

        private void PopulateCoefficients(Vector<double> coefficients,
            ICollection<Point> sourcePoints,
            ICollection<Point> targetPoints)
        {
            //Populate a X matrix
            Matrix<double> X = PopulateTransformMatrix(sourcePoints, targetPoints);

            //Solve for the coefficients
            Matrix<double> A = FindCoefficients(targetPoints, X);

            //Set the coefficients
            coefficients.SetValues(A.Column(0).ToArray());
        }

        /// <summary>
        /// Row 2n encodes the x equation of pair n, rearranged to be linear in the unknowns: c0 x +
        /// c1 y + c2 - c6 x x' - c7 y x' = x', where (x, y) is the source point and x' the target.
        /// Row 2n+1 does the same for y' using c3..c5. Example: source (1,0) with target (2,0)
        /// gives row 2 as [1, 0, 1, 0, 0, 0, -2, 0].
        /// </summary>
        private Matrix<double> PopulateTransformMatrix(ICollection<Point> originalPoints,
            ICollection<Point> mappedPoints)
        {
            MathNet.Numerics.LinearAlgebra.Matrix<double> X = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(DIMENSION, DIMENSION);

            for (int i = 0; i < DIMENSION; i++)
            {
                int pointnumber = 0;

                if (i % 2 == 0)
                {
                    pointnumber = i / 2;
                    X.At(i, 0, originalPoints.ElementAt(pointnumber).X);
                    X.At(i, 1, originalPoints.ElementAt(pointnumber).Y);
                    X.At(i, 2, 1);
                    X.At(i, 3, 0);
                    X.At(i, 4, 0);
                    X.At(i, 5, 0);
                    X.At(i, 6, -1.0 * mappedPoints.ElementAt(pointnumber).X * originalPoints.ElementAt(pointnumber).X);
                    X.At(i, 7, -1.0 * mappedPoints.ElementAt(pointnumber).X * originalPoints.ElementAt(pointnumber).Y);
                }
                else
                {
                    // For odd i this equals (i - 1) / 2, so rows 4 and 5 both use point 2.
                    pointnumber = (i + 1) / 2 - 1;
                    X.At(i, 0, 0);
                    X.At(i, 1, 0);
                    X.At(i, 2, 0);
                    X.At(i, 3, originalPoints.ElementAt(pointnumber).X);
                    X.At(i, 4, originalPoints.ElementAt(pointnumber).Y);
                    X.At(i, 5, 1);
                    X.At(i, 6, -1.0 * mappedPoints.ElementAt(pointnumber).Y * originalPoints.ElementAt(pointnumber).X);
                    X.At(i, 7, -1.0 * mappedPoints.ElementAt(pointnumber).Y * originalPoints.ElementAt(pointnumber).Y);
                }


            }
            return X;
        }

        /// <summary>
        /// Returns the 8x1 coefficient column as the inverse of aMatrix times B. B stacks the
        /// target coordinates in the same order as the matrix rows: [x'0, y'0, x'1, y'1, ...].
        /// </summary>
        private Matrix<double> FindCoefficients(ICollection<Point> mappedPoints,
                                                Matrix<double> aMatrix)
        {
            MathNet.Numerics.LinearAlgebra.Matrix<double> B = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(DIMENSION, 1);

            MathNet.Numerics.LinearAlgebra.Matrix<double> AMatrix = aMatrix.Inverse();

            for (int i = 0; i < DIMENSION; i++)
            {
                int pointnumber = 0;
                if (i % 2 == 0)
                {
                    pointnumber = i / 2;

                    B.At(i, 0, mappedPoints.ElementAt(pointnumber).X);
                }
                else
                {
                    pointnumber = (i + 1) / 2 - 1;
                    B.At(i, 0, mappedPoints.ElementAt(pointnumber).Y);

                }
            }
            return AMatrix * B;
        }

        /// <summary>
        /// Converts a Point from video space coordinates to map space coordinates.
        /// </summary>
        /// <param name="videoPoint"></param>
        /// <returns></returns>
        public Point VideoToMapPoint(Point videoPoint)
        {
            // Example: with video corners (0,0), (1,0), (1,1), (0,1) mapped to (0,0), (2,0),
            // (2,2), (0,2), the solved coefficients are c0 = c4 = 2 and the rest 0, so (0.5, 0.5)
            // becomes (1, 1).
            MathNet.Numerics.LinearAlgebra.Vector<double> coefficients = this.coefficientsVideoToMap;
            // A point where the shared denominator is zero yields infinite or NaN coordinates.
            double xNew = (coefficients[0] * videoPoint.X + coefficients[1] * videoPoint.Y + coefficients[2]) / (coefficients[6] * videoPoint.X + coefficients[7] * videoPoint.Y + 1);
            double yNew = (coefficients[3] * videoPoint.X + coefficients[4] * videoPoint.Y + coefficients[5]) / (coefficients[6] * videoPoint.X + coefficients[7] * videoPoint.Y + 1);

            return new Point(xNew, yNew);
        }

        #region Overloaded MapToVideoPoint methods
        /// <summary>
        /// Converts a Point from map space coordinates to video space coordinates.
        /// </summary>
        /// <param name="mapPoint"></param>
        /// <returns></returns>
        public Point MapToVideoPoint(IPoint mapPoint)
        {
            // Same formula with the map-to-video coefficients, reading X and Y from the IPoint.
            MathNet.Numerics.LinearAlgebra.Vector<double> coefficients = this.coefficientsMapToVideo;
            double xNew = (coefficients[0] * mapPoint.X + coefficients[1] * mapPoint.Y + coefficients[2]) / (coefficients[6] * mapPoint.X + coefficients[7] * mapPoint.Y + 1);
            double yNew = (coefficients[3] * mapPoint.X + coefficients[4] * mapPoint.Y + coefficients[5]) / (coefficients[6] * mapPoint.X + coefficients[7] * mapPoint.Y + 1);

            return new Point(xNew, yNew);
        }
        /// <summary>
        /// Converts a Point from map space coordinates to video space coordinates.
        /// </summary>
        /// <param name="xVal"></param>
        /// <param name="yVal"></param>
        /// <returns></returns>
        public Point MapToVideoPoint(double xVal, double yVal)
        {
            // Same as the IPoint overload, taking the coordinates as plain numbers.
            MathNet.Numerics.LinearAlgebra.Vector<double> coefficients = this.coefficientsMapToVideo;
            double xNew = (coefficients[0] * xVal + coefficients[1] * yVal + coefficients[2]) / (coefficients[6] * xVal + coefficients[7] * yVal + 1);
            double yNew = (coefficients[3] * xVal + coefficients[4] * yVal + coefficients[5]) / (coefficients[6] * xVal + coefficients[7] * yVal + 1);

            return new Point(xNew, yNew);
        }
        #endregion
    }
}
