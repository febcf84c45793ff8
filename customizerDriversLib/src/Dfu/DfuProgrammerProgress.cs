/*
 * Turns the progress of a sequence of read/write operations, each reported from 0 to 100, into one
 * overall 0 to 100 figure for the caller. Each operation's share of the total is its data size
 * times its weight, divided by the sum of those products over all operations. GetNextOp must be
 * called before each operation starts; it banks the previous operation's full share and returns
 * the reporter that maps the current operation's percent into that operation's slice. Finished
 * reports 100 at the end.
 */
using System;
using System.Collections.Generic;

namespace customizerDriversLib.Dfu
{
    public class DfuProgrammerProgress
    {
        private readonly List<int> _dataSizes;
        private readonly List<double> _weights;
        private readonly IProgress<double> _userProgress;
        private int _currentItem;
        private readonly double _weightedTotal;
        private double _lastProgressTotal;
        private readonly IProgress<double> _internalProgress;

        public DfuProgrammerProgress(ICollection<int> dataSizes, ICollection<double> weights, IProgress<double> userProgress)
        {
            _dataSizes = new List<int>(dataSizes);
            // The weights are how close to the total are the sizes being used. The total would be the total data to be programmed.
            _weights = new List<double>(weights);
            _userProgress = userProgress;
            // A value of -1 means no operation has started, so the first GetNextOp call adds
            // nothing and reports 0.
            _currentItem = -1;
            _lastProgressTotal = 0;
            // The weights list must have at least as many entries as dataSizes, because both are
            // indexed by the same position. If every product is zero, the later double division
            // yields NaN instead of throwing.
            _weightedTotal = ItemsWeightedTotal();
            _internalProgress = new InternalProgress(ReadWriteProgress);
        }

        private class InternalProgress : IProgress<double>
        {
            readonly Action<double> _action;

            public InternalProgress(Action<double> action)
            {
                _action = action;
            }
            
            public void Report(double value)
            {
                _action.Invoke(value);
            }
        }

        /// <summary>
        /// Example: sizes 1000 and 3000 with weights 1 and 1 give a total of 4000. The first call
        /// reports 0, a report of 50 during the first operation gives 12.5, and the second call
        /// reports 25. A report of 50 during the second operation then gives 25 + 37.5 = 62.5.
        /// </summary>
        public IProgress<double> GetNextOp()
        {
            if(_currentItem >= _dataSizes.Count)
            {
                throw new InvalidOperationException("The number of operations exceeds the maximum operations.");
            }
            if(_currentItem != -1)
            {
                _lastProgressTotal += ItemWeightedPercent(100);
            }
            // With no user reporter the bookkeeping still advances, so the required call order is
            // the same either way.
            if(_userProgress != null)
            {
                _userProgress.Report(_lastProgressTotal);
            }
            _currentItem += 1;

            // The same reporter object is returned every time, and it attributes each report to
            // whichever operation is current.
            return _internalProgress;
        }

        private void ReadWriteProgress(double progress)
        {
            if (_userProgress != null)
            {
                _userProgress.Report(_lastProgressTotal + ItemWeightedPercent(progress));
            }
        }

        public void Finished()
        {
            if(_userProgress != null)
            {
                _userProgress.Report(100);
            }
        }

        private double ItemWeightedTotal()
        {
            return _dataSizes[_currentItem] * _weights[_currentItem];
        }

        private double ItemWeightedPercent(double percent)
        {
            return (ItemWeightedTotal() / _weightedTotal) * percent;
        }

        private double ItemsWeightedTotal()
        {
            double total = 0;
            for (var i = 0; i < _dataSizes.Count; i++)
            {
                total += _dataSizes[i] * _weights[i];
            }

            return total;
        }
    }
}
