/*
 * Pages the shared list of scanned parcels for display. The constructor takes
 * ScanWorkingParam.ScannedInfos and shows page 1, and the pager's command calls PageUpdated with
 * the new page number. Each call recomputes PageCount from the list's current size and rebuilds
 * DataList, newest ReceiveTime first. The list is held by reference, so items added to it
 * elsewhere show up on the next page change.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using HandyControl.Data;
using Prism.Commands;
using TorviTro.Core.Base;
using TorviTro.Scan.Common.Bean;
using TorviTro.Scan.Common.Config;

namespace TorviTro.Scan.ViewModels
{
    /// <summary>
    /// 类描述: PanelRecord视图模型
    /// 创建时间: 2021/1/29
    /// </summary>
    public class PanelRecordViewModel : ViewModelBase
    {
        private long _currentCount = 1;
        /// <summary>
        /// Rows per page; both the page count and the Skip/Take below use it.
        /// </summary>
        private int _pageSize = 15;
        private int _pageIndex = 1;
        private int _pageCount = 1;
        /// <summary>
        /// Same list object as ScannedInfos at construction; if that was null, the readonly field
        /// stays null and every PageUpdated call returns at once.
        /// </summary>
        private readonly List<PacketInfo> _totalDataList;
        private List<PacketInfo> _dataList;

        public PanelRecordViewModel()
        {
            _totalDataList = ScanWorkingParam.ScannedInfos;
            if (_totalDataList == null)
            {
                return;
            }
            PageUpdated(1);
        }

        public long CurrentCount
        {
            get => _currentCount;
            set => SetProperty(ref _currentCount, value);
        }

        public List<PacketInfo> DataList
        {
            get => _dataList;
            set => SetProperty(ref _dataList, value);
        }

        public int PageIndex
        {
            get => _pageIndex;
            set => SetProperty(ref _pageIndex, value);
        }

        public int PageCount
        {
            get => _pageCount;
            set => SetProperty(ref _pageCount, value);
        }

        private DelegateCommand<FunctionEventArgs<int>> _pageUpdatedCmd;

        public DelegateCommand<FunctionEventArgs<int>> PageUpdatedCmd =>
            _pageUpdatedCmd ??= new DelegateCommand<FunctionEventArgs<int>>(PageUpdated);
        
        private void PageUpdated(FunctionEventArgs<int> info)
        {
            // Unwraps the page number the pager sends in its event arguments.
            PageUpdated(info.Info);
        }
        
        public void PageUpdated(int currentPage)
        {
            if (_totalDataList == null)
            {
                return;
            }

            #region 更新页的总数

            // Ceiling division: 31 items gives 31/15 = 2 remainder 1, so 3 pages; 30 items gives
            // exactly 2; an empty list still reports 1 page.
            if (_totalDataList.Count == 0)
            {
                PageCount = 1;
            }
            else if (_totalDataList.Count % _pageSize == 0)
            {
                PageCount = _totalDataList.Count / _pageSize;
            }
            else
            {
                PageCount = _totalDataList.Count / _pageSize + 1;
            }

            #endregion

            #region 更新当前页数据

            // Sorts the whole list on every call, then skips (page-1)*15 items; page 3 skips 30
            // and takes up to 15. A page past the end yields an empty list.
            DataList = _totalDataList
                .OrderByDescending(x => x.ReceiveTime)
                .Skip((currentPage - 1) * _pageSize)
                .Take(_pageSize)
                .ToList();

            #endregion
        }
    }
}
