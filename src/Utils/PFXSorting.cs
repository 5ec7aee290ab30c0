/*
 * Fills an array of 1,048,576 random ints and clones it three times, so that three quicksort
 * variants each sort an identical unsorted copy. The sequential variant recurses on both sides of
 * a partition. The "normal" parallel variant forks both sides with Parallel.Invoke at every level.
 * The optimised variant forks only ranges spanning 2048 or more and hands smaller ones to the
 * sequential code. All three share one Partition that uses the middle element as its pivot.
 */
using System;
using System.Threading.Tasks;

namespace DRABELIO.Utils
{
    class PFXSorting
    {

        public PFXSorting()
        {
            Random rand = new Random();
            data = new int[1024 * 1024];
            for (int i = 0; i < data.Length; i++)
                data[i] = rand.Next(int.MinValue, int.MaxValue);
            // The original data array is never sorted; each variant works on its own clone.
            seqdata = (int[])data.Clone();
            parnormdata = (int[])data.Clone();
            paroptdata = (int[])data.Clone();
        }

        int[] data, seqdata, parnormdata, paroptdata;

        public void QuickSortSequential()
        {
            QuicksortSequential(seqdata);
                
        }

        private void QuicksortSequential<T>(T[] arr) where T : IComparable<T>
        {
            QuicksortSequential<T>(arr, 0, arr.Length - 1);
        }

        public void QuicksortParallelNormal()
        {
            QuicksortParallelNormal(parnormdata);            
        }

        private void QuicksortParallelNormal<T>(T[] arr) where T : IComparable<T>
        {
            QuicksortParallelNormal(arr, 0, arr.Length - 1);
        }

        public void QuicksortParallelOptimised()
        {
            QuicksortParallelOptimised(paroptdata);
        }

        private void QuicksortParallelOptimised<T>(T[] arr) where T : IComparable<T>
        {
            QuicksortParallelOptimised(arr, 0, arr.Length - 1);
        }

        private void QuicksortSequential<T>(T[] arr, int left, int right) where T : IComparable<T>
        {
            // Ranges of zero or one element end the recursion.
            if (right > left)
            {
                int pivot = Partition(arr, left, right);
                QuicksortSequential(arr, left, pivot - 1);
                QuicksortSequential(arr, pivot + 1, right);
            }
        }

        private void QuicksortParallelOptimised<T>(T[] arr, int left, int right) where T : IComparable<T>
        {
            if (right > left)
            {
                // use the sequential version below a certain threshold
                if ((right - left) < 2048)
                {
                    QuicksortSequential(arr, left, right);
                }
                else
                {
                    int pivot = Partition(arr, left, right);
                    // The two ranges exclude the pivot and do not overlap, so concurrent calls
                    // write separate slices; Invoke returns only after both finish.
                    Parallel.Invoke(() => QuicksortParallelOptimised(arr, left, pivot - 1),
                                    () => QuicksortParallelOptimised(arr, pivot + 1, right));
                }
            }
        }

        private void QuicksortParallelNormal<T>(T[] arr, int left, int right) where T : IComparable<T>
        {
            if (right > left)
            {
                int pivot = Partition(arr, left, right);

                // Forks at every level, down to ranges of a single element.
                Parallel.Invoke(() => QuicksortParallelNormal(arr, left, pivot - 1),
                                () => QuicksortParallelNormal(arr, pivot + 1, right));
            }
        }

        private void Swap<T>(T[] arr, int i, int j)
        {
            T temp = arr[i];
            arr[i] = arr[j];
            arr[j] = temp;
        }

        private int Partition<T>(T[] arr, int low, int high) where T : IComparable<T>
        {
            // For example, low 0 and high 9 give index 4.
            int pivotPos = (high + low) / 2;
            T pivot = arr[pivotPos];
            // The pivot is parked at low so that the scan can start at low+1.
            Swap(arr, low, pivotPos);
            int left = low;
            for (int i = low + 1; i <= high; i++)
            {
                if (arr[i].CompareTo(pivot) < 0)
                {
                    // Left marks the last slot holding an element smaller than the pivot.
                    left++;
                    Swap(arr, i, left);
                }
            }
            // Places the pivot between the smaller and the other elements. For example, [3,1,2]
            // chooses pivot 1, finds nothing smaller, and returns 0.
            Swap(arr, low, left);

            return left;
        }
    }
}
