/*
 * Wraps a double array and an int array. Each wrapper offers index access, a sum, linear and
 * binary search, bubble and selection sort in both directions, random filling and concatenation.
 * Each also converts to a 1-based TColStd array for the geometry library. Each class keeps one
 * backing array, and Init replaces it as a whole. The default constructors allocate 20 zeroed
 * slots. The binary searches expect the array to be sorted already in the matching direction, for
 * example by the sort of the same direction.
 */
using System;
using TColStd;

namespace TelneVex
{
	public class DoubleArray
	{
		#region properties

		/// <summary>
		/// Reading outside 0..Length-1 throws, while writing outside that range is silently
		/// ignored.
		/// </summary>
		public double this[int i]
		{
			get { if (i >= 0 && i < Values.Length) return Values[i]; throw new Exception("incorrect index"); }
			set { if (i >= 0 && i < Values.Length) Values[i] = value; }
		}

		public double[] Values { get; set; }

		public int Length { get { return Values.Length; } }

		public double Sum
		{
			get
			{
				double result = 0;
				for (int i = 0; i < Length; i++)
					result += Values[i];
				return result;
			}
		}

		/// <summary>
		/// Builds a new handle array on every call and returns the array it holds.
		/// </summary>
		internal TColStd_Array1OfReal TColStd_Array1OfReal { get { return TColStd_HArray1OfReal.Array1(); } }

		/// <summary>
		/// Copies Values into a new array indexed 1..Length: for Values {5, 7}, a(1)=5 and a(2)=7.
		/// </summary>
		internal TColStd_HArray1OfReal TColStd_HArray1OfReal
		{
			get
			{
				TColStd_HArray1OfReal a = new TColStd_HArray1OfReal(1, Length);
				for (int i = 0; i < Length; i++)
					a.SetValue(i + 1, Values[i]);
				return a;
			}
		}

		#endregion

		#region constructor

		public DoubleArray()
			: this(20)
		{ }

		internal DoubleArray(int length)
		{
			Init(length);
		}

		/// <summary>
		/// Copies elements 1..Size of the source into Values[0..Size-1].
		/// </summary>
		internal DoubleArray(TColStd_Array1OfReal values)
		{
			Init(values.Size());
			for (int i = 0; i < values.Size(); i++)
				Values[i] = values.Value(i + 1);
		}

		#endregion

		#region public methods

		/// <summary>
		/// Discards the old contents and allocates cnt zeros. Zero is allowed and gives an empty
		/// array.
		/// </summary>
		public void Init(int cnt)
		{
			if (cnt < 0)
				throw new Exception("Error! Negative length for DoubleArray! ");

			Values = new double[cnt];
		}

		/// <summary>
		/// Returns the first index holding exactly key, or -1. The test is exact double equality,
		/// so values that differ by rounding are not matched.
		/// </summary>
		public int LinearSearch(double key)
		{
			for (int i = 0; i < Length; i++)
				if (Values[i] == key)
					return i;
			return -1;
		}

		/// <summary>
		/// Narrows [L, R] on an ascending array. For {1, 3, 5, 7} and key 5, m=1 holds 3 &lt; 5, so
		/// L becomes 2, and m=2 then hits. On an empty array R starts at -1, so the method returns
		/// -1 at once.
		/// </summary>
		public int BinarySearchAsc(double key)
		{
			int L = 0;
			int R = Length - 1;
			while (L <= R)
			{
				int m = (L + R) / 2;
				if (key == Values[m])
					return m;
				else
					if (key < Values[m])
						R = m - 1;
					else
						L = m + 1;
			}
			return -1;
		}

		/// <summary>
		/// Same halving as the ascending search with the comparison reversed, for arrays sorted
		/// largest first.
		/// </summary>
		public int BinarySearchDesc(double key)
		{
			int L = 0;
			int R = Length - 1;
			while (L <= R)
			{
				int m = (L + R) / 2;
				if (key == Values[m])
					return m;
				else
					if (key > Values[m])
						R = m - 1;
					else
						L = m + 1;
			}
			return -1;
		}

		private void Swap(ref double x, ref double y)
		{
			double temp = x;
			x = y;
			y = temp;
		}

		/// <summary>
		/// Pass i carries the largest remaining value to position Length-i, so each pass scans one
		/// pair fewer. Lengths 0 and 1 skip the loop.
		/// </summary>
		public void BubbleSortAsc()
		{
			for (int i = 1; i <= Length - 1; i++)
				for (int j = 0; j < Length - i; j++)
					if (Values[j] > Values[j + 1])
						Swap(ref Values[j], ref Values[j + 1]);
		}

		public void BubbleSortDesc()
		{
			for (int i = 1; i <= Length - 1; i++)
				for (int j = 0; j < Length - i; j++)
					if (Values[j] < Values[j + 1])
						Swap(ref Values[j], ref Values[j + 1]);
		}

		/// <summary>
		/// Returns the index of the largest value among the first m elements, and ties keep the
		/// earliest index. It reads Values[0] unconditionally.
		/// </summary>
		private int FindMax(int m)
		{
			double Max = Values[0];
			int index = 0;
			for (int i = 1; i < m; i++)
				if (Max < Values[i])
				{
					Max = Values[i];
					index = i;
				}
			return index;
		}

		private int FindMin(int m)
		{
			double Min = Values[0];
			int index = 0;
			for (int i = 1; i < m; i++)
				if (Min > Values[i])
				{
					Min = Values[i];
					index = i;
				}
			return index;
		}

		/// <summary>
		/// Each round swaps the maximum of the unsorted prefix [0, i) into slot i-1. For {3, 1, 2}:
		/// when i=3 the max is at 0 and the swap gives {2, 1, 3}; when i=2 the max is at 0 and the
		/// swap gives {1, 2, 3}.
		/// </summary>
		public void SelectionSortAsc()
		{
			for (int i = Length; i > 1; i--)
				Swap(ref Values[FindMax(i)], ref Values[i - 1]);
		}

		/// <summary>
		/// Same shrinking-prefix scheme, moving the minimum to the end so the array ends largest
		/// first.
		/// </summary>
		public void SelectionSortDesc()
		{
			for (int i = Length; i > 1; i--)
				Swap(ref Values[FindMin(i)], ref Values[i - 1]);
		}

		/// <summary>
		/// Fills each slot with a value in [0, 1) from a new Random created on each call.
		/// </summary>
		public void FillWithRand()
		{
			Random gen = new Random();
			for (int i = 0; i < Length; i++)
				Values[i] = gen.NextDouble();
		}

		/// <summary>
		/// Returns a new array holding this array's values followed by a's values. Neither input is
		/// changed.
		/// </summary>
		public DoubleArray Merge(DoubleArray a)
		{
			DoubleArray result = new DoubleArray(this.Length + a.Length);

			for (int i = 0; i < this.Length; i++)
				result.Values[i] = this.Values[i];

			for (int i = 0; i < a.Length; i++)
				result.Values[this.Length + i] = a.Values[i];

			return result;
		}

		#endregion
	}

	/// <summary>
	/// Int counterpart of DoubleArray. It also has a public length constructor and an Init overload
	/// that fills every slot with one value.
	/// </summary>
	public class IntegerArray
	{
		#region fields

		int[] intArray;

		#endregion

		#region properties

		public int this[int i]
		{
			get { if (i >= 0 && i < intArray.Length) return intArray[i]; throw new Exception("incorrect index"); }
			set { if (i >= 0 && i < intArray.Length) intArray[i] = value; }
		}

		public int[] Values
		{
			get { return intArray; }
			set { intArray = value; }
		}

		public int Length { get { return intArray.Length; } }

		/// <summary>
		/// Accumulates in a double, so a total of large ints does not wrap around as an int sum
		/// would.
		/// </summary>
		public double Sum
		{
			get
			{
				double result = 0;
				for (int i = 0; i < Length; i++)
					result += intArray[i];
				return result;
			}
		}

		internal TColStd_Array1OfInteger TColStd_Array1OfInteger { get { return TColStd_HArray1OfInteger.Array1(); } }

		internal TColStd_HArray1OfInteger TColStd_HArray1OfInteger
		{
			get
			{
				TColStd_HArray1OfInteger a = new TColStd_HArray1OfInteger(1, Length);
				for (int i = 0; i < Length; i++)
					a.SetValue(i + 1, intArray[i]);
				return a;
			}
		}

		#endregion

		#region constructor

		public IntegerArray()
			: this(20)
		{ }

		public IntegerArray(int length)
		{
			Init(length);
		}

		#endregion

		#region public methods

		public void Init(int cnt)
		{
			if (cnt < 0)
				throw new Exception("Error! Negative length for IntegerArray! ");

			intArray = new int[cnt];
		}

		/// <summary>
		/// Allocates cnt slots, then sets each one to value. For example, Init(3, 7) gives {7, 7,
		/// 7}.
		/// </summary>
		public void Init(int cnt, int value)
		{
			Init(cnt);
			for (int i = 0; i <= cnt - 1; i++)
				intArray[i] = value;
		}

		public int LinearSearch(int key)
		{
			for (int i = 0; i < Length; i++)
				if (intArray[i] == key)
					return i;
			return -1;
		}

		public int BinarySearchAsc(int key)
		{
			int L = 0;
			int R = Length - 1;
			while (L <= R)
			{
				int m = (L + R) / 2;
				if (key == intArray[m])
					return m;
				else
					if (key < intArray[m])
						R = m - 1;
					else
						L = m + 1;
			}
			return -1;
		}

		public int BinarySearchDesc(int key)
		{
			int L = 0;
			int R = Length - 1;
			while (L <= R)
			{
				int m = (L + R) / 2;
				if (key == intArray[m])
					return m;
				else
					if (key > intArray[m])
						R = m - 1;
					else
						L = m + 1;
			}
			return -1;
		}

		private void Swap(ref int x, ref int y)
		{
			int temp = x;
			x = y;
			y = temp;
		}

		public void BubbleSortAsc()
		{
			for (int i = 1; i <= Length - 1; i++)
				for (int j = 0; j < Length - i; j++)
					if (intArray[j] > intArray[j + 1])
						Swap(ref intArray[j], ref intArray[j + 1]);
		}

		public void BubbleSortDesc()
		{
			for (int i = 1; i <= Length - 1; i++)
				for (int j = 0; j < Length - i; j++)
					if (intArray[j] < intArray[j + 1])
						Swap(ref intArray[j], ref intArray[j + 1]);
		}

		private int FindMax(int m)
		{
			double Max = intArray[0];
			int index = 0;
			for (int i = 1; i < m; i++)
				if (Max < intArray[i]) { Max = intArray[i]; index = i; }
			return index;
		}

		private int FindMin(int m)
		{
			double Min = intArray[0];
			int index = 0;
			for (int i = 1; i < m; i++)
				if (Min > intArray[i]) { Min = intArray[i]; index = i; }
			return index;
		}

		public void SelectionSortAsc()
		{
			for (int i = Length; i > 1; i--)
			{
				Swap(ref intArray[FindMax(i)], ref intArray[i - 1]);
			}
		}

		public void SelectionSortDesc()
		{
			for (int i = Length; i > 1; i--)
			{
				Swap(ref intArray[FindMin(i)], ref intArray[i - 1]);
			}
		}

		/// <summary>
		/// Each value is in [0, maxValue). Random.Next throws for a negative maxValue.
		/// </summary>
		public void FillWithRand(int maxValue)
		{
			Random gen = new Random();
			for (int i = 0; i < Length; i++)
				intArray[i] = gen.Next(maxValue);
		}

		/// <summary>
		/// Returns a new array with this array's values first and a's values after them.
		/// </summary>
		public IntegerArray Merge(IntegerArray a)
		{
			IntegerArray result = new IntegerArray(this.Length + a.Length);

			for (int i = 0; i < this.Length; i++)
				result.intArray[i] = this.intArray[i];

			for (int i = 0; i < a.Length; i++)
				result.intArray[this.Length + i] = a.intArray[i];

			return result;
		}

		#endregion
	}
}
