/*
 * Low-level helpers that work on native objects through raw pointers and fixed byte offsets. They
 * cover vector and tree setup, file-buffer put-back, matrix teardown, byte sorting, JSON value
 * copying, cache setup and sparse-vector kernels. The byte-sorting pieces chain together:
 * PartitionByMedianGuess calls GuessMedian, which calls MedianOfThree, and InsertionSort and
 * PopHeapHole handle small ranges and heaps. The file-buffer helpers share one layout: offset 80
 * holds the C FILE pointer, 64 holds the converter or zero, 68 is a one-byte put-back slot, and
 * 56/60 keep the saved get area, so ResetBack only has work to do after SetBack. JSON values are
 * 72-byte records with a type tag at offset 0, and many pointer fields are read as 32-bit words.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Swaps iterator bookkeeping through ContainerSwapAll, takes over _Right's three words at
	/// offsets 0, 4 and 8, then zeroes them so the two objects no longer share storage pointers.
	/// </summary>
	internal static unsafe void MoveAssignVector(std.vector* target, std.vector* _Right, std.bo tag)
	{
		ContainerSwapAll((std._Container_base0*)target, (std._Container_base0*)_Right);
		*(int*)target = *(int*)_Right;
		*(int*)((byte*)target + 4) = *(int*)((byte*)_Right + 4);
		*(int*)((byte*)target + 8) = *(int*)((byte*)_Right + 8);
		*(int*)_Right = 0;
		*(int*)((byte*)_Right + 4) = 0;
		*(int*)((byte*)_Right + 8) = 0;
	}

	/// <summary>
	/// Square-and-multiply over the bits of |_Y|. For 3^5, exponent 101b multiplies product by 3,
	/// squares _X to 9 and then 81, and multiplies by 81 for 243. A negative _Y returns the
	/// reciprocal, and _Y 0 returns 1.0 even when _X is 0.
	/// </summary>
	internal static double PowDouble(double _X, int _Y)
	{
		uint exponent;
		if (_Y >= 0)
		{
			exponent = (uint)_Y;
		}
		else
		{
			// For int.MinValue the unchecked negation stays int.MinValue, and the uint cast yields
			// 2147483648, which is the correct magnitude.
			exponent = (uint)(-_Y);
		}
		double product = 1.0;
		while (true)
		{
			if ((exponent & 1) != 0)
			{
				product *= _X;
			}
			exponent >>= 1;
			// Breaking before squaring skips a final square whose result would never be used.
			if (exponent == 0)
			{
				break;
			}
			_X *= _X;
		}
		double result;
		if (_Y < 0)
		{
			result = 1.0 / product;
		}
		else
		{
			result = product;
		}
		return result;
	}

	/// <summary>
	/// Writes width at offset 0 and height at offset 4, then returns the same pointer so the call
	/// can be chained.
	/// </summary>
	internal static unsafe cv.Size* InitSize(cv.Size* size, int _width, int _height)
	{
		*(int*)size = _width;
		*(int*)((byte*)size + 4) = _height;
		return size;
	}

	/// <summary>
	/// Sets the first of four doubles to v0 and clears the other three.
	/// </summary>
	internal static unsafe cv.Scalar* InitScalar(cv.Scalar* scalar, double v0)
	{
		*(double*)scalar = v0;
		*(double*)((byte*)scalar + 24) = 0.0;
		*(double*)((byte*)scalar + 16) = 0.0;
		*(double*)((byte*)scalar + 8) = 0.0;
		return scalar;
	}

	/// <summary>
	/// Copies the four ints of r into rect, one field at a time and in the same order.
	/// </summary>
	internal static unsafe cv.Rect* InitRect(cv.Rect* rect, CvRect* r)
	{
		*(int*)rect = *(int*)r;
		*(int*)((byte*)rect + 4) = *(int*)((byte*)r + 4);
		*(int*)((byte*)rect + 8) = *(int*)((byte*)r + 8);
		*(int*)((byte*)rect + 12) = *(int*)((byte*)r + 12);
		return rect;
	}

	internal static unsafe void ReleaseObject(cv.Ptr* obj)
	{
		PtrRelease(obj);
	}

	/// <summary>
	/// Three-way partition of [_First, _Last) around a pivot chosen by GuessMedian. On return
	/// result holds [pivotFirst, pivotLast), the run equal to the pivot; bytes before it are
	/// smaller and bytes after it are larger.
	/// </summary>
	internal static unsafe std.pair_byte_pointers* PartitionByMedianGuess(std.pair_byte_pointers* result, byte* _First, byte* _Last, std.less_byte _Pred)
	{
		// GuessMedian moves a median estimate into the middle byte, which becomes the first pivot
		// candidate.
		byte* mid = _First + (_Last - _First) / 2;
		GuessMedian(_First, mid, _Last - 1, _Pred);
		byte* pivotFirst = mid;
		byte* pivotLast = mid + 1;
		// Widens the pivot run leftwards over neighbours equal to the pivot, where equal means
		// neither less nor greater.
		if (_First < pivotFirst)
		{
			do
			{
				byte before = *(pivotFirst - 1);
				byte pivot = *pivotFirst;
				if (before < pivot || pivot < before)
				{
					break;
				}
				pivotFirst--;
			}
			while (_First < pivotFirst);
		}
		if (pivotLast < _Last)
		{
			byte pivot = *pivotFirst;
			do
			{
				byte value = *pivotLast;
				if (value < pivot || pivot < value)
				{
					break;
				}
				pivotLast++;
			}
			while (pivotLast < _Last);
		}
		// From here on, [pivotFirst, pivotLast) is the equal run, [pivotLast, greaterFirst) holds
		// bytes above the pivot, and [greaterLast, pivotFirst) holds bytes below it.
		byte* greaterFirst = pivotLast;
		byte* greaterLast = pivotFirst;
		while (true)
		{
			// Scans right past greater bytes. An equal byte is swapped to the run's end and the
			// run grows; a smaller byte stops the scan.
			for (; greaterFirst < _Last; greaterFirst++)
			{
				byte pivot = *pivotFirst;
				byte value = *greaterFirst;
				if (pivot < value)
				{
					continue;
				}
				if (value < pivot)
				{
					break;
				}
				byte* equalSlot = pivotLast;
				pivotLast++;
				if (equalSlot != greaterFirst)
				{
					byte held = *equalSlot;
					*equalSlot = value;
					*greaterFirst = held;
				}
			}
			// Mirror scan leftwards: smaller bytes are skipped, equal ones join the front of the
			// run, and a greater byte stops the scan.
			for (; _First < greaterLast; greaterLast--)
			{
				byte* candidate = greaterLast - 1;
				byte value = *candidate;
				byte pivot = *pivotFirst;
				if (value < pivot)
				{
					continue;
				}
				if (pivot < value)
				{
					break;
				}
				pivotFirst--;
				if (pivotFirst != candidate)
				{
					byte held = *pivotFirst;
					*pivotFirst = value;
					*candidate = held;
				}
			}
			// No misplaced greater byte remains on the left. If the right scan also finished,
			// partitioning is done; otherwise the smaller byte at greaterFirst is brought across
			// by rotating the run one step right.
			if (greaterLast == _First)
			{
				if (greaterFirst == _Last)
				{
					break;
				}
				if (pivotLast != greaterFirst)
				{
					byte held = *pivotFirst;
					*pivotFirst = *pivotLast;
					*pivotLast = held;
				}
				pivotLast++;
				byte moved = *pivotFirst;
				*pivotFirst = *greaterFirst;
				*greaterFirst = moved;
				pivotFirst++;
				greaterFirst++;
			}
			else if (greaterFirst == _Last)
			{
				// Only a greater byte at greaterLast-1 is left. The run rotates one step left into
				// that byte's place, and the byte lands just after the run.
				greaterLast--;
				pivotFirst--;
				if (greaterLast != pivotFirst)
				{
					byte held = *greaterLast;
					*greaterLast = *pivotFirst;
					*pivotFirst = held;
				}
				pivotLast--;
				byte moved = *pivotFirst;
				*pivotFirst = *pivotLast;
				*pivotLast = moved;
			}
			else
			{
				// Both scans stopped on a misplaced pair, so the smaller byte on the right and the
				// greater byte on the left are swapped and both scans step past them.
				greaterLast--;
				byte moved = *greaterFirst;
				*greaterFirst = *greaterLast;
				*greaterLast = moved;
				greaterFirst++;
			}
		}
		*(byte**)result = pivotFirst;
		*(byte**)((byte*)result + sizeof(byte*)) = pivotLast;
		return result;
	}

	/// <summary>
	/// memmove allows the ranges to overlap. The result is _Dest advanced by the byte count, so an
	/// empty range returns _Dest unchanged; the tag parameters are not read.
	/// </summary>
	internal static unsafe byte* CopyBytes(byte* _First, byte* _Last, byte* _Dest, std.dq* tag, byte* unused, std._Scalar_ptr_iterator_tag category)
	{
		uint byteCount = (uint)(_Last - _First);
		return (byte*)memmove(_Dest, _First, byteCount) + byteCount;
	}

	/// <summary>
	/// After MatRelease, the pointer at offset 44 goes to FastFree only when it differs from the
	/// address of offset 48 in the same object, so storage embedded in the object is never freed
	/// separately.
	/// </summary>
	internal static unsafe void DestroyMat(std.allocator_Mat* _Al, cv.Mat* _Ptr)
	{
		MatRelease(_Ptr);
		uint stepPointer = (uint)*(int*)((byte*)_Ptr + 44);
		if (stepPointer != (uint)((byte*)_Ptr + 48))
		{
			FastFree(stepPointer);
		}
	}

	internal static unsafe void GuessMedian(byte* _First, byte* _Mid, byte* _Last, std.less_byte _Pred)
	{
		// count is one less than the range length, because _Last names the final byte. Above 40 a
		// ninther is used: 100 bytes give count 99 and step 12, then medians of positions 0/12/24,
		// mid-12/mid/mid+12 and 75/87/99, and finally of 12, mid and 87 into mid.
		int count = (int)(_Last - _First);
		if (40 < count)
		{
			uint step = (uint)((count + 1) / 8);
			MedianOfThree(_First, _First + step, _First + step * 2u, _Pred);
			MedianOfThree(_Mid - step, _Mid, _Mid + step, _Pred);
			byte* lastStep = _Last - step;
			MedianOfThree(_Last - step * 2u, lastStep, _Last, _Pred);
			MedianOfThree(_First + step, _Mid, lastStep, _Pred);
		}
		else
		{
			MedianOfThree(_First, _Mid, _Last, _Pred);
		}
	}

	/// <summary>
	/// Sorts the range ascending by byte value in place; ranges of 0 or 1 bytes return at once.
	/// </summary>
	internal static unsafe void InsertionSort(byte* _First, byte* _Last, std.less_byte _Pred, byte* unused)
	{
		if (_First == _Last)
		{
			return;
		}
		byte* next = _First + 1;
		if (next == _Last)
		{
			return;
		}
		do
		{
			byte* hole = next;
			byte value = *next;
			// A byte smaller than the first goes to the front after memmove shifts the whole
			// sorted prefix one byte right; next - count + 1 equals _First + 1.
			if (value < *_First)
			{
				int count = (int)(next - _First);
				memmove(next - count + 1, _First, (uint)count);
				*_First = value;
			}
			else
			{
				// Here *_First is not greater than value, so the backward shift is sure to stop at
				// or after _First without a bounds check.
				byte* previous = next;
				for (;;)
				{
					previous--;
					byte previousValue = *previous;
					if (!(value < previousValue))
					{
						break;
					}
					*hole = previousValue;
					hole = previous;
				}
				*hole = value;
			}
			next++;
		}
		while (next != _Last);
	}

	/// <summary>
	/// Orders the three bytes so *_First &lt;= *_Mid &lt;= *_Last. For 3, 1, 2 the first swap gives
	/// 1, 3, 2, the second gives 1, 2, 3, and the final test changes nothing.
	/// </summary>
	internal static unsafe void MedianOfThree(byte* _First, byte* _Mid, byte* _Last, std.less_byte _Pred)
	{
		byte midValue = *_Mid;
		byte firstValue = *_First;
		if (midValue < firstValue)
		{
			byte held = midValue;
			*_Mid = firstValue;
			*_First = held;
		}
		byte lastValue = *_Last;
		if (lastValue < *_Mid)
		{
			byte held = lastValue;
			*_Last = *_Mid;
			*_Mid = held;
			firstValue = *_First;
			// held is the old last value, now at _Mid. It may also be below *_First, in which case
			// that pair is swapped too.
			if (held < firstValue)
			{
				*_Mid = firstValue;
				*_First = held;
			}
		}
	}

	/// <summary>
	/// Max-heap sift for popping. The hole at _Hole walks down to the bottom along the larger
	/// child, then *_Val rises from there but never above the starting index top; _Bottom is the
	/// heap's element count.
	/// </summary>
	internal static unsafe void PopHeapHole(byte* _First, int _Hole, int _Bottom, byte* _Val, std.less_byte _Pred)
	{
		int top = _Hole;
		// child starts at the right child, 2h+2. If the right child is smaller than the left, the
		// left one is taken.
		int child = _Hole * 2 + 2;
		if (child < _Bottom)
		{
			do
			{
				if (_First[child] < _First[child - 1])
				{
					child--;
				}
				_First[_Hole] = _First[child];
				_Hole = child;
				child = child * 2 + 2;
			}
			while (child < _Bottom);
		}
		// child equal to _Bottom means only a left child exists, at _Bottom - 1, and the hole
		// moves to it.
		if (child == _Bottom)
		{
			_First[_Hole] = _First[_Bottom - 1];
			_Hole = _Bottom - 1;
		}
		int hole = _Hole;
		// Parents smaller than *_Val move down until one is not smaller or the hole reaches top.
		int parent = (_Hole - 1) / 2;
		if (top < _Hole)
		{
			do
			{
				byte parentValue = _First[parent];
				if (!(parentValue < *_Val))
				{
					break;
				}
				_First[hole] = parentValue;
				hole = parent;
				parent = (parent - 1) / 2;
			}
			while (top < hole);
		}
		_First[hole] = *_Val;
	}

	/// <summary>
	/// Scale factor that maps the larger of width and height to bigger_side_size; 640x480 with 320
	/// gives 0.5. A 0x0 size divides a double by zero, giving infinity, or NaN when
	/// bigger_side_size is also 0.
	/// </summary>
	internal static unsafe double GetSizeCoef(cv.Size* in_size, int bigger_side_size)
	{
		int* height = (int*)((byte*)in_size + 4);
		int biggerSide;
		if (*(int*)in_size >= *height)
		{
			biggerSide = *(int*)in_size;
		}
		else
		{
			biggerSide = *height;
		}
		return (double)bigger_side_size / (double)biggerSide;
	}

	/// <summary>
	/// Both teardown calls work on the address 112 bytes into stream, FstreamDestroy first and
	/// IosDestroy after it.
	/// </summary>
	internal static unsafe void DestroyStream(std.basic_fstream* stream)
	{
		std.basic_fstream* buffer = (std.basic_fstream*)((byte*)stream + 112);
		FstreamDestroy(buffer);
		IosDestroy((std.basic_ios*)buffer);
	}

	/// <summary>
	/// The FILE pointer is read from offset 80, and a buffer with no file is left alone; UnlockFile
	/// follows the same rule.
	/// </summary>
	internal static unsafe void LockFile(std.basic_filebuf* fileBuffer)
	{
		_iobuf* file = *(_iobuf**)((byte*)fileBuffer + 80);
		if (file != null)
		{
			_lock_file(file);
		}
	}

	internal static unsafe void UnlockFile(std.basic_filebuf* fileBuffer)
	{
		_iobuf* file = *(_iobuf**)((byte*)fileBuffer + 80);
		if (file != null)
		{
			_unlock_file(file);
		}
	}

	/// <summary>
	/// Puts _Meta back into the input, with -1 meaning end of file. The cheapest route comes first:
	/// step gptr back one byte when the previous byte already equals _Meta or _Meta is -1, and
	/// return 0 for -1.
	/// </summary>
	internal static unsafe int PutBackFail(std.basic_filebuf* fileBuffer, int _Meta)
	{
		if (StreambufGptr((std.basic_streambuf*)fileBuffer) != null && StreambufEback((std.basic_streambuf*)fileBuffer) < StreambufGptr((std.basic_streambuf*)fileBuffer))
		{
			if (-1 == _Meta || (byte)*((sbyte*)StreambufGptr((std.basic_streambuf*)fileBuffer) - 1) == _Meta)
			{
				StreambufGndec((std.basic_streambuf*)fileBuffer);
				int result;
				if (_Meta == -1)
				{
					result = 0;
				}
				else
				{
					result = _Meta;
				}
				return result;
			}
		}
		// Next, when there is a file and a real character: with no converter at offset 64, ungetc
		// tries to push it into the C stream. If there is a converter or ungetc fails, the byte
		// goes into the slot at 68 through SetBack, unless gptr already points at that slot, which
		// means the slot still holds an unread byte.
		_iobuf* file = *(_iobuf**)((byte*)fileBuffer + 80);
		if (file != null && -1 != _Meta)
		{
			if (*(int*)((byte*)fileBuffer + 64) == 0)
			{
				int pushedBack;
				if (ungetc((byte)_Meta, file) == -1)
				{
					pushedBack = 0;
				}
				else
				{
					pushedBack = 1;
				}
				if (pushedBack != 0)
				{
					return _Meta;
				}
			}
			sbyte* putBackSlot = (sbyte*)fileBuffer + 68;
			if ((sbyte*)StreambufGptr((std.basic_streambuf*)fileBuffer) != putBackSlot)
			{
				*putBackSlot = (sbyte)_Meta;
				SetBack(fileBuffer);
				return _Meta;
			}
		}
		// -1 reports that nothing could be put back.
		return -1;
	}

	/// <summary>
	/// Passes _Buffer to setvbuf with mode 4 for a null buffer and zero count, and mode 0 for any
	/// other pair. On success InitFileBuffer rebinds the buffer pointers; with no file, or when
	/// setvbuf fails, null is returned.
	/// </summary>
	internal static unsafe std.basic_streambuf* SetBuffer(std.basic_filebuf* fileBuffer, sbyte* _Buffer, long _Count)
	{
		int mode;
		_iobuf* file = *(_iobuf**)((byte*)fileBuffer + 80);
		if (file != null)
		{
			if (_Buffer == null && _Count == 0L)
			{
				mode = 4;
			}
			else
			{
				mode = 0;
			}
			if (setvbuf(file, _Buffer, mode, (uint)_Count) == 0)
			{
				InitFileBuffer(fileBuffer, *(_iobuf**)((byte*)fileBuffer + 80), std.basic_filebuf._Initfl._Openfl);
				return (std.basic_streambuf*)fileBuffer;
			}
		}
		return null;
	}

	internal static unsafe void Imbue(std.basic_filebuf* fileBuffer, std.locale* _Loc)
	{
		std.codecvt* converter = UseFacet(_Loc);
		// When CodecvtAlwaysNoconv reports that the locale's converter does no conversion, offset 64 is cleared so
		// ungetc can be used directly.
		if (CodecvtAlwaysNoconv((std.codecvt_base*)converter))
		{
			*(int*)((byte*)fileBuffer + 64) = 0;
		}
		else
		{
			*(int*)((byte*)fileBuffer + 64) = (int)converter;
			StreambufInit((std.basic_streambuf*)fileBuffer);
		}
	}

	/// <summary>
	/// Resets all buffer state for _File. Byte 76 records whether _Which is _Openfl, byte 69 is
	/// cleared, the file goes to offset 80, offset 72 takes initialConversionState, and 64 is
	/// cleared so no converter is set.
	/// </summary>
	internal static unsafe void InitFileBuffer(std.basic_filebuf* fileBuffer, _iobuf* _File, std.basic_filebuf._Initfl _Which)
	{
		int opened = _Which == std.basic_filebuf._Initfl._Openfl ? 1 : 0;
		*(sbyte*)((byte*)fileBuffer + 76) = (sbyte)opened;
		*(sbyte*)((byte*)fileBuffer + 69) = 0;
		StreambufInit((std.basic_streambuf*)fileBuffer);
		if (_File != null)
		{
			// With a file, the get and put areas are both bound to the FILE's own fields at
			// offsets 8, 0 and 4, so the buffer shares the C stream's pointers and count.
			sbyte** basePointer = (sbyte**)((byte*)_File + 8);
			int* countPointer = (int*)((byte*)_File + 4);
			StreambufInit((std.basic_streambuf*)fileBuffer, basePointer, (sbyte**)_File, countPointer, basePointer, (sbyte**)_File, countPointer);
		}
		*(int*)((byte*)fileBuffer + 80) = (int)_File;
		*(int*)((byte*)fileBuffer + 72) = initialConversionState;
		*(int*)((byte*)fileBuffer + 64) = 0;
	}

	/// <summary>
	/// Undoes SetBack. When the get area is the put-back slot at 68, the start and end saved at 56
	/// and 60 are restored, with gptr at the start.
	/// </summary>
	internal static unsafe void ResetBack(std.basic_filebuf* fileBuffer)
	{
		if ((byte*)StreambufEback((std.basic_streambuf*)fileBuffer) == (byte*)fileBuffer + 68)
		{
			sbyte* savedStart = *(sbyte**)((byte*)fileBuffer + 56);
			StreambufSetg((std.basic_streambuf*)fileBuffer, savedStart, savedStart, *(sbyte**)((byte*)fileBuffer + 60));
		}
	}

	/// <summary>
	/// Switches the get area to the one-byte slot [68, 69). The old start and end are saved only
	/// when the slot is not already in use, so a second call keeps the original area.
	/// </summary>
	internal static unsafe void SetBack(std.basic_filebuf* fileBuffer)
	{
		sbyte* putBackSlot = (sbyte*)fileBuffer + 68;
		if ((sbyte*)StreambufEback((std.basic_streambuf*)fileBuffer) != putBackSlot)
		{
			*(int*)((byte*)fileBuffer + 56) = (int)StreambufEback((std.basic_streambuf*)fileBuffer);
			*(int*)((byte*)fileBuffer + 60) = (int)StreambufEgptr((std.basic_streambuf*)fileBuffer);
		}
		StreambufSetg((std.basic_streambuf*)fileBuffer, putBackSlot, putBackSlot, (sbyte*)fileBuffer + 69);
	}

	/// <summary>
	/// Clears all four doubles to zero.
	/// </summary>
	internal static unsafe cv.Scalar* InitScalar(cv.Scalar* scalar)
	{
		*(double*)((byte*)scalar + 24) = 0.0;
		*(double*)((byte*)scalar + 16) = 0.0;
		*(double*)((byte*)scalar + 8) = 0.0;
		*(double*)scalar = 0.0;
		return scalar;
	}

	/// <summary>
	/// Finds the first byte equal to *_Val with memchr. Returns _Last when nothing matches or the
	/// range is empty.
	/// </summary>
	internal static unsafe sbyte* FindChar(sbyte* _First, sbyte* _Last, sbyte* _Val, std.br tag)
	{
		sbyte value = *_Val;
		if (-128 <= value && value <= 127)
		{
			// The byte cast turns a negative sbyte into its 0-255 value before it goes to memchr.
			int searched = (byte)value;
			_First = (sbyte*)memchr(_First, searched, (uint)(_Last - _First));
			sbyte* result;
			if (_First == null)
			{
				result = _Last;
			}
			else
			{
				result = _First;
			}
			return result;
		}
		return _Last;
	}

	/// <summary>
	/// Steps one element forward. When the position reaches the end pointer at offset 16, the step
	/// is undone and MatConstIteratorSeek moves on, so the iterator never holds an out-of-range pointer. A zero
	/// first word means no matrix, and the iterator is left unchanged.
	/// </summary>
	internal static unsafe cv.MatConstIterator* AdvanceIterator(cv.MatConstIterator* iterator)
	{
		if (*(int*)iterator != 0)
		{
			int elementSize = *(int*)((byte*)iterator + 4);
			int* current = (int*)((byte*)iterator + 8);
			*current += elementSize;
			int position = *current;
			// The comparison is unsigned, so the two positions are ordered as unsigned 32-bit
			// values.
			if ((uint)position >= (uint)*(int*)((byte*)iterator + 16))
			{
				*current = position - elementSize;
				MatConstIteratorSeek(iterator, 1, true);
			}
		}
		return iterator;
	}

	/// <summary>
	/// Same teardown as DestroyMat, applied to a float matrix through its base layout.
	/// </summary>
	internal static unsafe void DestroyTypedMat(cv.Mat_float* mat)
	{
		MatRelease((cv.Mat*)mat);
		uint stepPointer = (uint)*(int*)((byte*)mat + 44);
		if (stepPointer != (uint)((byte*)mat + 48))
		{
			FastFree(stepPointer);
		}
	}

	/// <summary>
	/// Same square-and-multiply as PowDouble, but each product and square is computed in double and
	/// rounded back to float at every step. For example, 2 with _Y -3 gives 0.125.
	/// </summary>
	internal static float PowFloat(float _X, int _Y)
	{
		uint exponent;
		if (_Y >= 0)
		{
			exponent = (uint)_Y;
		}
		else
		{
			exponent = (uint)(-_Y);
		}
		float product = 1f;
		float result;
		for (;;)
		{
			if ((exponent & 1) != 0)
			{
				product = (float)(product * (double)_X);
			}
			exponent >>= 1;
			if (exponent == 0)
			{
				break;
			}
			double factor = _X;
			_X = (float)(factor * factor);
		}
		if (_Y < 0)
		{
			result = (float)(1.0 / product);
		}
		else
		{
			result = product;
		}
		return result;
	}

	/// <summary>
	/// Builds a _rows x _cols matrix through MatConstruct with type code 5.
	/// </summary>
	internal static unsafe cv.Mat_float* InitFloatMat(cv.Mat_float* mat, int _rows, int _cols)
	{
		MatConstruct((cv.Mat*)mat, _rows, _cols, 5);
		return mat;
	}

	/// <summary>
	/// Copies five consecutive ints from source to target and returns target.
	/// </summary>
	[SpecialName]
	internal static unsafe cv.hw* CopyAssign(cv.hw* target, cv.hw* source)
	{
		*(int*)target = *(int*)source;
		*(int*)((byte*)target + 4) = *(int*)((byte*)source + 4);
		*(int*)((byte*)target + 8) = *(int*)((byte*)source + 8);
		*(int*)((byte*)target + 12) = *(int*)((byte*)source + 12);
		*(int*)((byte*)target + 16) = *(int*)((byte*)source + 16);
		return target;
	}

	internal static unsafe void DestroyIteratorBase(std._Iterator_base12* iterator)
	{
	}

	/// <summary>
	/// Copies the type tag at offset 0, then only the payload that tag selects. Self-assignment
	/// returns at once.
	/// </summary>
	internal static unsafe json.Value* AssignValue(json.Value* target, json.Value* v)
	{
		if (v == target)
		{
			return target;
		}
		int type = *(int*)v;
		*(int*)target = type;
		// Tags are shifted down by one: 1 is a string at 24, 2 an int at 4, 3 a float at 8, 4 a
		// double at 16, 5 an object at 48, 6 an array at 56 and 7 a byte at 68. Any other tag
		// copies only the tag.
		switch (type - 1)
		{
		case 0:
			StringAssign((std.basic_string*)((byte*)target + 24), (std.basic_string*)((byte*)v + 24));
			break;
		// An int also fills the float and double fields. A float fills the int by truncation (2.9
		// gives 2) and copies the double as stored, and a double fills the int and float from
		// itself.
		case 1:
			*(int*)((byte*)target + 4) = *(int*)((byte*)v + 4);
			*(float*)((byte*)target + 8) = *(int*)((byte*)v + 4);
			*(double*)((byte*)target + 16) = *(int*)((byte*)v + 4);
			break;
		case 2:
			*(float*)((byte*)target + 8) = *(float*)((byte*)v + 8);
			*(int*)((byte*)target + 4) = (int)*(float*)((byte*)v + 8);
			*(double*)((byte*)target + 16) = *(double*)((byte*)v + 16);
			break;
		case 3:
			*(double*)((byte*)target + 16) = *(double*)((byte*)v + 16);
			*(int*)((byte*)target + 4) = (int)*(double*)((byte*)v + 16);
			*(float*)((byte*)target + 8) = (float)*(double*)((byte*)v + 16);
			break;
		case 4:
		{
			json.Object* sourceObject = (json.Object*)((byte*)v + 48);
			json.Object* targetObject = (json.Object*)((byte*)target + 48);
			// Skips the clear when both point at the same map, since the map would be emptied
			// before it is copied.
			if (sourceObject != targetObject)
			{
				MapClear((std.map_string_Value*)targetObject);
				TreeCopy((std.map_string_Value*)targetObject, (std.map_string_Value*)sourceObject);
			}
			break;
		}
		case 5:
			AssignArray((json.Array*)((byte*)target + 56), (json.Array*)((byte*)v + 56));
			break;
		case 6:
			*((byte*)target + 68) = *((byte*)v + 68);
			break;
		}
		return target;
	}

	/// <summary>
	/// Looks the key up in the object part stored at offset 48.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ValueHasKey(json.Value* value, std.basic_string* key)
	{
		return ObjectHasKey((json.Object*)((byte*)value + 48), key);
	}

	/// <summary>
	/// An empty array has its begin, end and capacity words all set to zero.
	/// </summary>
	internal static unsafe json.Array* InitArray(json.Array* array)
	{
		*(int*)array = 0;
		*(int*)((byte*)array + 4) = 0;
		*(int*)((byte*)array + 8) = 0;
		return array;
	}

	[SpecialName]
	internal static unsafe json.Array* InitArray(json.Array* target, json.Array* source)
	{
		VectorCopyConstruct((std.vector_Value*)target, (std.vector_Value*)source);
		return target;
	}

	/// <summary>
	/// Destroys the current elements and sets end to begin, then VectorAssign copies source in.
	/// Self-assignment returns early.
	/// </summary>
	internal static unsafe json.Array* AssignArray(json.Array* target, json.Array* source)
	{
		if (source == target)
		{
			return target;
		}
		ContainerOrphanAll((std._Container_base0*)target);
		VectorDestroy((std.vector_Value*)target, *(int*)target, *(int*)((byte*)target + 4));
		*(int*)((byte*)target + 4) = *(int*)target;
		VectorAssign((std.vector_Value*)target, (std.vector_Value*)source);
		return target;
	}

	/// <summary>
	/// Elements are 72 bytes apart from the begin pointer, so index 2 is 144 bytes in. index must
	/// be below ArraySize.
	/// </summary>
	internal static unsafe json.Value* ArrayAt(json.Array* array, uint index)
	{
		return (json.Value*)((int)(index * 72u) + *(int*)array);
	}

	internal static unsafe void ArrayPush(json.Array* array, json.Value* v)
	{
		PushBackValue((std.vector_Value*)array, v);
	}

	/// <summary>
	/// Byte span between end and begin divided by 72; an empty array gives 0.
	/// </summary>
	internal static unsafe uint ArraySize(json.Array* array)
	{
		return (uint)((*(int*)((byte*)array + 4) - *(int*)array) / 72);
	}

	/// <summary>
	/// Zeroes both words, then stores a new head node from TreeBuyHeadNode in the first word.
	/// InitMap and InitTree do the same.
	/// </summary>
	internal static unsafe json.Object* InitObject(json.Object* obj)
	{
		*(int*)obj = 0;
		*(int*)((byte*)obj + 4) = 0;
		*(int*)obj = TreeBuyHeadNode((std._Tree_val*)obj);
		return obj;
	}

	/// <summary>
	/// Clears target and copies every node of obj into it. Self-assignment returns early.
	/// </summary>
	internal static unsafe json.Object* AssignObject(json.Object* target, json.Object* obj)
	{
		if (obj == target)
		{
			return target;
		}
		MapClear((std.map_string_Value*)target);
		TreeCopy((std.map_string_Value*)target, (std.map_string_Value*)obj);
		return target;
	}

	/// <summary>
	/// Returns the index of the first key that obj lacks, or -1 when every key is present or keys
	/// is empty; with keys a, b, c and b missing it returns 1. Strings are 24 bytes apart, and the
	/// begin pointer is re-read on each pass.
	/// </summary>
	internal static unsafe int FirstMissingKey(json.Object* obj, std.vector_string* keys)
	{
		uint index = 0u;
		int keysBegin = *(int*)keys;
		if (0u < (uint)((*(int*)((byte*)keys + 4) - keysBegin) / 24))
		{
			int offset = 0;
			do
			{
				std.basic_string* key = (std.basic_string*)(offset + keysBegin);
				if (!ObjectHasKey(obj, key))
				{
					return (int)index;
				}
				index += 1u;
				offset += 24;
				keysBegin = *(int*)keys;
			}
			while (index < (uint)((*(int*)((byte*)keys + 4) - keysBegin) / 24));
		}
		return -1;
	}

	internal static unsafe std.map* InitMap(std.map* map)
	{
		*(int*)map = 0;
		*(int*)((byte*)map + 4) = 0;
		*(int*)map = TreeBuyHeadNode((std._Tree_val*)map);
		return map;
	}

	internal static unsafe void PushBackValue(std.vector_Value* vector, json.Value* _Val)
	{
		uint last = (uint)*(int*)((byte*)vector + 4);
		// When _Val points into this vector, its index is saved because VectorReserve may move the
		// storage. The element is then found again from the new begin pointer.
		if ((uint)_Val < last && (uint)*(int*)vector <= (uint)_Val)
		{
			int index = ((int)_Val - *(int*)vector) / 72;
			if ((int)last == *(int*)((byte*)vector + 8))
			{
				VectorReserve(vector, 1u);
			}
			json.Value* element = (json.Value*)(index * 72 + *(int*)vector);
			json.Value* slot = *(json.Value**)((byte*)vector + 4);
			try
			{
				// Copy-constructs into the slot at end. end moves by 72 only after the copy
				// succeeds, so a failure rethrows with the size unchanged.
				if (slot != null)
				{
					ValueCopyConstruct(slot, element);
				}
			}
			catch
			{
				delete(slot, slot);
				throw;
			}
			*(int*)((byte*)vector + 4) = *(int*)((byte*)vector + 4) + 72;
		}
		else
		{
			if ((int)last == *(int*)((byte*)vector + 8))
			{
				VectorReserve(vector, 1u);
			}
			json.Value* slot = *(json.Value**)((byte*)vector + 4);
			try
			{
				if (slot != null)
				{
					ValueCopyConstruct(slot, _Val);
				}
			}
			catch
			{
				delete(slot, slot);
				throw;
			}
			*(int*)((byte*)vector + 4) = *(int*)((byte*)vector + 4) + 72;
		}
	}

	/// <summary>
	/// Destroys all elements and sets end to begin; the capacity word at offset 8 is not touched.
	/// </summary>
	internal static unsafe void ClearValues(std.vector_Value* vector)
	{
		ContainerOrphanAll((std._Container_base0*)vector);
		VectorDestroy(vector, *(int*)vector, *(int*)((byte*)vector + 4));
		*(int*)((byte*)vector + 4) = *(int*)vector;
	}

	/// <summary>
	/// Stores only the element pointer; _Pvector is not recorded.
	/// </summary>
	internal static unsafe std.vector_Value_iterator* InitValueIterator(std.vector_Value_iterator* iterator, json.Value* _Parg, std._Container_base0* _Pvector)
	{
		*(int*)iterator = (int)_Parg;
		return iterator;
	}

	/// <summary>
	/// Decrements the count at offset 16, and when it reaches 0 also clears the word at offset 12.
	/// </summary>
	internal static unsafe void DecrementLockCount(std.ig* lockState)
	{
		*(int*)((byte*)lockState + 16) = *(int*)((byte*)lockState + 16) - 1;
		if (*(int*)((byte*)lockState + 16) == 0)
		{
			*(int*)((byte*)lockState + 12) = 0;
		}
	}

	internal static unsafe void DestroyEmpty(std.ij* value)
	{
	}

	internal static unsafe void OrphanIterators(std.ik* container)
	{
		ContainerOrphanAll((std._Container_base12*)container);
	}

	/// <summary>
	/// Frees the proxy, deletes the pointer held in the first word, then zeroes that word.
	/// </summary>
	internal static unsafe void FreeContainerProxy(std.ii* container)
	{
		ContainerFreeProxy((std._Container_base12*)container);
		delete(*(int*)container);
		*(int*)container = 0;
	}

	internal static unsafe std._Tree* InitTree(std._Tree* tree, std.ih* _Al)
	{
		*(int*)tree = 0;
		*(int*)((byte*)tree + 4) = 0;
		*(int*)tree = TreeBuyHeadNode((std._Tree_val*)tree);
		return tree;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool StringLess(std.basic_string* _Left, std.basic_string* _Right)
	{
		uint rightSize = (uint)*(int*)((byte*)_Right + 16);
		sbyte* rightData;
		if (16u <= (uint)*(int*)((byte*)_Right + 20))
		{
			rightData = *(sbyte**)_Right;
		}
		else
		{
			rightData = (sbyte*)_Right;
		}
		return StringCompare(_Left, 0u, (uint)*(int*)((byte*)_Left + 16), rightData, rightSize) < 0;
	}

	/// <summary>
	/// Allocates room for _Count nodes of 112 bytes each; a count of 0 returns null without
	/// allocating.
	/// </summary>
	internal static unsafe std._Tree_node* AllocateNodes(uint _Count, std._Tree_node* tag)
	{
		void* memory = null;
		if (_Count != 0)
		{
			// 38347922 * 112 still fits in 32 bits; larger counts would overflow the byte size, so
			// they are reported through ThrowBadAlloc instead.
			if (38347922u < _Count)
			{
				ThrowBadAlloc();
				return null;
			}
			memory = @new(_Count * 112u);
			if (memory == null)
			{
				ThrowBadAlloc();
				return null;
			}
		}
		return (std._Tree_node*)memory;
	}

	/// <summary>
	/// CopyValues and MoveValues both copy element by element through UninitializedCopy and return
	/// the end of the filled range.
	/// </summary>
	internal static unsafe json.Value* CopyValues(json.Value* _First, json.Value* _Last, json.Value* _Dest, std.allocator_Value* _Al)
	{
		std._Nonscalar_ptr_iterator_tag category = default(std._Nonscalar_ptr_iterator_tag);
		return UninitializedCopy(_First, _Last, _Dest, _Al, category);
	}

	internal static unsafe json.Value* MoveValues(json.Value* _First, json.Value* _Last, json.Value* _Dest, std.allocator_Value* _Al)
	{
		std._Nonscalar_ptr_iterator_tag category = default(std._Nonscalar_ptr_iterator_tag);
		return UninitializedCopy(_First, _Last, _Dest, _Al, category);
	}

	/// <summary>
	/// The byte count is the pointer span rounded down to whole 4-byte entries. memmove handles
	/// overlap, and the end of the copied range in _Dest is returned.
	/// </summary>
	internal static unsafe json.StackDepthType** CopyStackDepthPointers(json.StackDepthType** _First, json.StackDepthType** _Last, json.StackDepthType** _Dest, std.im* tag, std._Scalar_ptr_iterator_tag category)
	{
		uint byteCount = (uint)((((byte*)_Last - (byte*)_First) >> 2) * 4);
		return (json.StackDepthType**)((byte*)memmove(_Dest, _First, byteCount) + byteCount);
	}

	/// <summary>
	/// The model pointer at offset 4 is passed to svm_free_model_content only when it is nonzero.
	/// </summary>
	internal static unsafe void DestroyValidator(PetValidator* validator)
	{
		uint model = (uint)*(int*)((byte*)validator + 4);
		if (model != 0)
		{
			svm_free_model_content(model);
		}
	}

	internal static unsafe void IgnoreString(sbyte* s)
	{
	}

	/// <summary>
	/// The cache holds l, its size, the heads and the LRU list's head; a head is four pointers'
	/// worth: prev, next, data and len.
	/// </summary>
	internal static unsafe Cache* InitCache(Cache* cache, int l, int size)
	{
		// The heads array comes from calloc, so every head starts zeroed.
		int headSize = 4 * sizeof(void*);
		*(int*)cache = l;
		*(void**)((byte*)cache + 8) = calloc((uint)l, (uint)headSize);
		// Capacity is measured in 4-byte units after reserving a head per column, with a floor of
		// 2*l so every column fits. Example: size 4000, l 10 gives 1000-40 = 960 with 16-byte
		// heads.
		int capacity = (int)((uint)size >> 2) - (int)((uint)(l * headSize) >> 2);
		*(int*)((byte*)cache + 4) = capacity;
		// The floor is two units per column. With size 100 and l 10, capacity is 25 - 40 = -15, so
		// 20 is chosen.
		int minimum = l << 1;
		int chosen;
		if (capacity <= minimum)
		{
			chosen = minimum;
		}
		else
		{
			chosen = capacity;
		}
		*(int*)((byte*)cache + 4) = chosen;
		// The LRU head points to itself in both directions, which marks an empty circular list.
		Cache* head = (Cache*)((byte*)cache + 8 + sizeof(void*));
		*(void**)head = head;
		*(void**)((byte*)head + sizeof(void*)) = head;
		return cache;
	}

	internal static unsafe void DestroyCache(Cache* cache)
	{
		// Walks the circular LRU list from head.next back to head, freeing each node's data
		// pointer (its third field), then frees the heads array. The nodes live inside that array
		// and are not freed one by one.
		Cache* head = (Cache*)((byte*)cache + 8 + sizeof(void*));
		Cache.head_t* node = *(Cache.head_t**)((byte*)head + sizeof(void*));
		if ((void*)node != (void*)head)
		{
			do
			{
				free(*(void**)((byte*)node + 2 * sizeof(void*)));
				node = *(Cache.head_t**)((byte*)node + sizeof(void*));
			}
			while ((void*)node != (void*)head);
		}
		free(*(void**)((byte*)cache + 8));
	}

	/// <summary>
	/// Sparse dot product over svm_node arrays sorted by index and ended by index -1, with 16 bytes
	/// per node and the value at offset 8. The side with the smaller index advances, and only
	/// shared indices add: x {1:2, 3:4} and y {3:5} give 20.
	/// </summary>
	internal static unsafe double Dot(svm_node* px, svm_node* py)
	{
		double sum = 0.0;
		int xIndex = *(int*)px;
		if (xIndex != -1)
		{
			do
			{
				int yIndex = *(int*)py;
				if (yIndex == -1)
				{
					break;
				}
				if (xIndex == yIndex)
				{
					sum += *(double*)((byte*)px + 8) * *(double*)((byte*)py + 8);
					px = (svm_node*)((byte*)px + 16);
					py = (svm_node*)((byte*)py + 16);
				}
				else if (xIndex > yIndex)
				{
					py = (svm_node*)((byte*)py + 16);
				}
				else
				{
					px = (svm_node*)((byte*)px + 16);
				}
				xIndex = *(int*)px;
			}
			while (xIndex != -1);
		}
		return sum;
	}

	/// <summary>
	/// Same walk as Dot, but each shared index adds xy/(x+y). The tiny added term keeps 0/0 from
	/// arising when both values are 0, so that pair adds 0; x 2 and y 2 add 1.
	/// </summary>
	internal static unsafe double HarmonicSum(svm_node* px, svm_node* py)
	{
		double sum = 0.0;
		int xIndex = *(int*)px;
		if (xIndex != -1)
		{
			do
			{
				int yIndex = *(int*)py;
				if (yIndex == -1)
				{
					break;
				}
				if (xIndex == yIndex)
				{
					double xValue = *(double*)((byte*)px + 8);
					double yValue = *(double*)((byte*)py + 8);
					sum += yValue * xValue / (yValue + xValue + 2.2250738585072014e-308);
					px = (svm_node*)((byte*)px + 16);
					py = (svm_node*)((byte*)py + 16);
				}
				else if (xIndex > yIndex)
				{
					py = (svm_node*)((byte*)py + 16);
				}
				else
				{
					px = (svm_node*)((byte*)px + 16);
				}
				xIndex = *(int*)px;
			}
			while (xIndex != -1);
		}
		return sum;
	}

	/// <summary>
	/// Chi-square distance: shared indices add (x-y)^2/(x+y). An index present on one side only
	/// adds its own value, which is the same formula with the missing value taken as 0, so x {1:2}
	/// and y {2:3} give 5.
	/// </summary>
	internal static unsafe double ChiSquareDistance(svm_node* px, svm_node* py)
	{
		double sum = 0.0;
		int xIndex = *(int*)px;
		while (xIndex != -1)
		{
			int yIndex = *(int*)py;
			if (yIndex == -1)
			{
				break;
			}
			if (xIndex == yIndex)
			{
				double xValue = *(double*)((byte*)px + 8);
				double yValue = *(double*)((byte*)py + 8);
				double difference = xValue - yValue;
				sum += difference * difference / (yValue + xValue + 2.2250738585072014e-308);
				px = (svm_node*)((byte*)px + 16);
				py = (svm_node*)((byte*)py + 16);
			}
			else if (xIndex > yIndex)
			{
				sum += *(double*)((byte*)py + 8);
				py = (svm_node*)((byte*)py + 16);
			}
			else
			{
				sum += *(double*)((byte*)px + 8);
				px = (svm_node*)((byte*)px + 16);
			}
			xIndex = *(int*)px;
		}
		// Once one array ends, the rest of the other is added in full.
		while (*(int*)px != -1)
		{
			sum += *(double*)((byte*)px + 8);
			px = (svm_node*)((byte*)px + 16);
		}
		while (*(int*)py != -1)
		{
			sum += *(double*)((byte*)py + 8);
			py = (svm_node*)((byte*)py + 16);
		}
		return sum;
	}
}
