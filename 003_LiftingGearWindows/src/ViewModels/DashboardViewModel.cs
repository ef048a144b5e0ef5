/*
 * Builds the dashboard's data: pie series of item counts per category and per category type, a
 * column series of corrective-action counts per criticality, and short lists of the newest
 * inspections and open corrective actions. Each refresh first clears or replaces its bound
 * collections on the calling thread. It then does its database reads on a background task and
 * hands the results to the WPF dispatcher, which rebuilds the bound collections and LiveCharts
 * series on the UI thread. The constructor fills a four-entry colour palette from the
 * criticalities, then calls RefreshCharts, which starts all three chart loads; each of the three
 * commands reloads one chart.
 */
using De.TorstenMandelkow.MetroChart;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiveCharts;
using LiveCharts.Wpf;
using DORVERIX.Entities;
using MaterialDesignThemes.Wpf;
using Ookii.Dialogs.Wpf;
using Zentanor.RennoVo.SQLiteManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.ComponentModel;

using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Media;


namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// Exposes bindable collections and series for the dashboard view. Each load runs on a
    /// background task, and only the dispatcher callbacks touch the bound properties.
    /// </summary>
    public class DashboardViewModel : BaseViewModel
    {
        #region Variables
        /// <summary>
        /// Backs Data, the per-category item counts from which UpdateInspectionItemsChart builds
        /// InspectionItemsSeries.
        /// </summary>
        private ObservableCollection<InspectionItemChartDataModel> _data;
        /// <summary>
        /// Backs RegisteredItems, the per-category-type counts from which
        /// UpdateRegisteredItemsChart builds RegisteredItemsSeries.
        /// </summary>
        private ObservableCollection<InspectionItemChartDataModel> _registeredItems;
        private ObservableCollection<CorrectiveActionDataModel> _corItems;
        private ObservableCollection<CorActionSeriesData> _series;
        private ObservableCollection<ItemInspectionDataModel> _inspectionItems;

        private ObservableCollection<CorActionData> _dataCritical;
        private ObservableCollection<CorActionData> _dataMajor;
        private ObservableCollection<CorActionData> _dataMinor;
        private ObservableCollection<CorActionData> _dataObservation;
        /// <summary>
        /// Backs CorPallet, which holds four resource dictionaries, each with at most one "Brush1"
        /// brush taken in criticality order.
        /// </summary>
        private ResourceDictionaryCollection _corPallet;

        private SeriesCollection _inspectionItemsSeries;
        private SeriesCollection _registeredItemsSeries;
        private SeriesCollection _corActionSeries;
        private List<string> _criticalityLabels;
        public ObservableCollection<CorActionData> DataCritical
        {
            get => _dataCritical;
            set => SetProperty(ref _dataCritical, value);
        }

        public ObservableCollection<CorActionData> DataMajor
        {
            get => _dataMajor;
            set => SetProperty(ref _dataMajor, value);
        }

        public ObservableCollection<CorActionData> DataMinor
        {
            get => _dataMinor;
            set => SetProperty(ref _dataMinor, value);
        }

        public ObservableCollection<CorActionData> DataObservation
        {
            get => _dataObservation;
            set => SetProperty(ref _dataObservation, value);
        }

        public ObservableCollection<ItemInspectionDataModel> InspectionItems
        {
            get => _inspectionItems;
            set => SetProperty(ref _inspectionItems, value);
        }


        public ObservableCollection<InspectionItemChartDataModel> Data
        {
            get
            {
                return _data;
            }
            set
            {
                SetProperty(ref _data, value);
            }
        }

        public ObservableCollection<InspectionItemChartDataModel> RegisteredItems
        {
            get
            {
                return _registeredItems;
            }
            set
            {
                SetProperty(ref _registeredItems, value);
            }
        }

        public ObservableCollection<CorrectiveActionDataModel> CorItems
        {
            get
            {
                return _corItems;
            }
            set
            {
                SetProperty(ref _corItems, value);
            }
        }

        public ObservableCollection<CorActionSeriesData> Series
        {
            get
            {
                return _series;
            }
            set
            {
                SetProperty(ref _series, value);
            }
        }

        public ResourceDictionaryCollection CorPallet
        {
            get => _corPallet;
            set => SetProperty(ref _corPallet, value);
        }

        public ICommand RefreshItemsChart { get; set; }
        public ICommand RefreshCategoryChart { get; set; }
        public ICommand RefreshCorChart { get; set; }

        public SeriesCollection InspectionItemsSeries
        {
            get => _inspectionItemsSeries;
            set => SetProperty(ref _inspectionItemsSeries, value);
        }

        public SeriesCollection RegisteredItemsSeries
        {
            get => _registeredItemsSeries;
            set => SetProperty(ref _registeredItemsSeries, value);
        }

        public SeriesCollection CorActionSeries
        {
            get => _corActionSeries;
            set => SetProperty(ref _corActionSeries, value);
        }

        public List<string> CriticalityLabels
        {
            get => _criticalityLabels;
            // Unlike the other setters, this raises the change notification on every assignment,
            // without comparing the old and new values.
            set { _criticalityLabels = value; OnPropertyChanged("CriticalityLabels"); }
        }

        #endregion

        /// <summary>
        /// Sets up the commands and the palette before RefreshCharts runs, so the view has non-null
        /// collections and series to bind to from the start.
        /// </summary>
        public DashboardViewModel()
        {
            RefreshItemsChart = new RelayCommand(ExecuteRefreshItemsChart);
            RefreshCategoryChart = new RelayCommand(ExecuteRefreshCategoryChart);
            RefreshCorChart = new RelayCommand(ExecuteRefreshCorChart);
            CorPallet = new De.TorstenMandelkow.MetroChart.ResourceDictionaryCollection();

            CorActionSeries = new SeriesCollection();
            CriticalityLabels = new List<string>();
            List<CriticalityModel> crit = new List<CriticalityModel>();
            // The null check below also covers a null result from the DAL.
            crit = new LiftingGear_Windows.DAL.Criticality().Get(null);

            ResourceDictionary r1 = new ResourceDictionary();
            ResourceDictionary r2 = new ResourceDictionary();
            ResourceDictionary r3 = new ResourceDictionary();
            ResourceDictionary r4 = new ResourceDictionary();

            // With two criticalities, r1 and r2 get a brush while r3 and r4 stay empty but are
            // still added, so the palette always has four entries. ConvertFromString throws on a
            // colour code it can't parse, which aborts construction.
            if (crit != null && crit.Count > 0)
            {
                r1.Add("Brush1", new SolidColorBrush((Color)ColorConverter.ConvertFromString(crit[0].ColorCode)));
                if (crit.Count > 1) r2.Add("Brush1", new SolidColorBrush((Color)ColorConverter.ConvertFromString(crit[1].ColorCode)));
                if (crit.Count > 2) r3.Add("Brush1", new SolidColorBrush((Color)ColorConverter.ConvertFromString(crit[2].ColorCode)));
                if (crit.Count > 3) r4.Add("Brush1", new SolidColorBrush((Color)ColorConverter.ConvertFromString(crit[3].ColorCode)));
            }
            CorPallet.Add(r1);
            CorPallet.Add(r2);
            CorPallet.Add(r3);
            CorPallet.Add(r4);
            RefreshCharts();
        }

        private void ExecuteRefreshItemsChart(object obj)
        {
            // Clears Data right away, so the view shows an empty chart while the counts load.
            Data = new ObservableCollection<InspectionItemChartDataModel>();
            
            Task.Factory.StartNew(() =>
            {
                var categories = new Category().Get(null).OrderBy(x => x.CategoryId).ToList();

                List<InspectionItemChartDataModel> chartData = new List<InspectionItemChartDataModel>();

                foreach (var cat in categories)
                {
                    // Runs one count query per category: ItemMaster rows whose item type is linked
                    // to that category through itemtypecategory. Categories with no items are
                    // skipped, so the pie has no empty slices.
                    double itemsCount = Convert.ToDouble(SQLiteHelper.ExecuteScalar("select count(*) from itemmaster where itemtype in (select distinct itemtypeid from itemtypecategory where categoryid = " + cat.CategoryId + ")", false));
                    if (itemsCount > 0)
                    {
                        chartData.Add(new InspectionItemChartDataModel
                        {
                            CategoryName = cat.CategoryName,
                            TotalItems = itemsCount
                        });
                    }
                }
                // Invoke blocks the background task until the UI thread has replaced Data and
                // rebuilt the series.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Data = new ObservableCollection<InspectionItemChartDataModel>(chartData);
                    UpdateInspectionItemsChart();
                });
            });
        }

        /// <summary>
        /// Builds one PieSeries per Data entry and must run on the UI thread. The "ModernColors"
        /// resource must be a non-empty Color array, or the cast or the modulo throws. Colours
        /// repeat in a cycle: with three colours, the fourth category gets colors[0], since 3 % 3 =
        /// 0.
        /// </summary>
        private void UpdateInspectionItemsChart()
        {
            var series = new SeriesCollection();
            int index = 0;
            var colors = (Color[])Application.Current.Resources["ModernColors"];

            foreach (var item in Data)
            {
                var color = colors[index % colors.Length];
                series.Add(new PieSeries
                {
                    Title = item.CategoryName,
                    Values = new ChartValues<double> { item.TotalItems },
                    DataLabels = true,
                    LabelPoint = point => point.Y.ToString(),
                    Fill = new SolidColorBrush(color),
                    Stroke = System.Windows.Media.Brushes.White,
                    StrokeThickness = 2,
                    FontSize = 11
                });
                index++;
            }

            // Assigns a new collection instead of changing the old one, so a single change
            // notification swaps the whole chart.
            InspectionItemsSeries = series;
        }

        /// <summary>
        /// Same as UpdateInspectionItemsChart, but reads RegisteredItems, whose names are
        /// category-type names.
        /// </summary>
        private void UpdateRegisteredItemsChart()
        {
            var series = new SeriesCollection();
            int index = 0;
            var colors = (Color[])Application.Current.Resources["ModernColors"];

            foreach (var item in RegisteredItems)
            {
                var color = colors[index % colors.Length];
                series.Add(new PieSeries
                {
                    Title = item.CategoryName,
                    Values = new ChartValues<double> { item.TotalItems },
                    DataLabels = true,
                    LabelPoint = point => point.Y.ToString(),
                    Fill = new SolidColorBrush(color),
                    Stroke = System.Windows.Media.Brushes.White,
                    StrokeThickness = 2,
                    FontSize = 11
                });
                index++;
            }

            RegisteredItemsSeries = series;
        }

        /// <summary>
        /// Reloads only the category-type pie. It does not touch the per-category items pie.
        /// </summary>
        private void ExecuteRefreshCategoryChart(object obj)
        {
            PopulateRegisteredItems();
        }

        private void ExecuteRefreshCorChart(object obj)
        {
            // Replaced at once, so the list is empty until the dispatcher callback below adds the
            // new rows.
            CorItems = new ObservableCollection<CorrectiveActionDataModel>();

            // Offload the heavy DB work to a background task
            Task.Factory.StartNew(() =>
            {
                // Fetch corrective actions on background thread
                var coractions = new CorrectiveActions()
                    .Get(null)
                    .Where(y => y.Status == CorrectiveActionStatus.Open)
                    .OrderBy(x => x.CriticalityId)
                    .Take(5)
                    .ToList();

                // When all DB access is complete, update the UI on the main thread
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Iterate through the retrieved records to populate CorItems
                    foreach (var item in coractions)
                    {
                        // Looks up each action's inspection item and criticality by id on the UI
                        // thread. FirstOrDefault leaves Item or Severity null when no row matches.
                        CorItems.Add(new CorrectiveActionDataModel
                        {
                            Item = new InspectionItem()
                                .Get(new InspectionItemModel { Id = item.LocalItemId })
                                .FirstOrDefault(),
                            Severity = new Criticality()
                                .Get(new CriticalityModel { CriticalityId = item.CriticalityId })
                                .FirstOrDefault(),
                            CorActionModel = item
                        });
                    }
                });
            });

            // Now call PopulateCorrectiveActionsData() using a lower-priority dispatcher, 
            // so it runs after the current events are processed.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Does not depend on CorItems: PopulateCorrectiveActionsData runs its own count
                // queries against corrective_actions.
                PopulateCorrectiveActionsData();
            }), System.Windows.Threading.DispatcherPriority.Background);
        }


        /// <summary>
        /// Resets the four collections, then starts three independent loads: the task below,
        /// PopulateRegisteredItems and PopulateCorrectiveActionsData. They finish in any order, and
        /// each writes only to its own properties.
        /// </summary>
        public void RefreshCharts()
        {
            Data = new ObservableCollection<InspectionItemChartDataModel>();
            RegisteredItems = new ObservableCollection<InspectionItemChartDataModel>();

            CorItems = new ObservableCollection<CorrectiveActionDataModel>();
            InspectionItems = new ObservableCollection<ItemInspectionDataModel>();

            Task.Factory.StartNew(() =>
            {
                //Get Inspection Entries
                var inspections = new InspectionItem().Get(null).OrderByDescending(x => x.CreatedOn).Take(5).ToList();

                //Get Corrective Actions
                var coractions = new CorrectiveActions().Get(null)
                  .Where(y => y.Status == CorrectiveActionStatus.Open)
                  .OrderBy(x => x.CriticalityId).Take(5).ToList();

                 var categories = new Category().Get(null).OrderBy(x => x.CategoryId).ToList();

                // Counts come from GetInspectionItemsPerCategory and are limited to the current
                // job. The refresh command counts all items through item-type links instead, so
                // the items pie can show different totals after that command runs.
                List<InspectionItemChartDataModel> chartItems = GetInspectionItemsPerCategory();

                
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Appends instead of replacing, so it relies on Data having been emptied at
                    // the start of RefreshCharts.
                    foreach (var cat in chartItems)
                    {
                        Data.Add(cat);
                    }
                    UpdateInspectionItemsChart();
                    // Reads the five newest rows of VIEW_INSPECTIONITEMS on the UI thread and
                    // replaces InspectionItems as a whole.
                    InspectionItems = CommonMethods.ConvertList<ItemInspectionDataModel>(SQLite.GetAll<ItemInspectionDataModel>("", "SELECT * FROM VIEW_INSPECTIONITEMS ORDER BY CreatedOn DESC LIMIT 5"));
                    foreach (var item in coractions)
                    {
                        // Same lookups as in ExecuteRefreshCorChart: Item or Severity stays null
                        // when no row matches.
                        CorItems.Add(new CorrectiveActionDataModel()
                        {
                            Item = new InspectionItem().Get(new InspectionItemModel { Id = item.LocalItemId }).FirstOrDefault(),
                            Severity = new Criticality().Get(new CriticalityModel { CriticalityId = item.CriticalityId }).FirstOrDefault(),
                            CorActionModel = item
                        });
                    }
                });

            });

             PopulateRegisteredItems();
            PopulateCorrectiveActionsData();
        }

        /// <summary>
        /// The current job's inspection items counted per category, as the items pie shows them.
        /// </summary>
        public static List<InspectionItemChartDataModel> GetInspectionItemsPerCategory()
        {
            // The inner joins leave out items whose subcategory, category or job row is missing.
            // Grouping by name merges categories that share a name, and categories without items
            // produce no row.
            string query = @"
                SELECT 
                    cat.CategoryName AS CategoryName,
                    COUNT(inspitems.ItemId) AS TotalItems
                FROM ItemMaster inspitems
                INNER JOIN SubCategory subcat ON subcat.Id = inspitems.SubCategoryId
                INNER JOIN Category cat ON cat.CategoryId = subcat.CategoryId
                INNER JOIN Job jbinfo ON jbinfo.JobNo = inspitems.JobNo
                WHERE inspitems.JobNo = @JobNo
                GROUP BY cat.CategoryName";
                
            // Reads the job number from FetchDataParam.jobNo at call time and passes it as a
            // parameter, not as text inside the query.
            return SQLite.GetAll<InspectionItemChartDataModel>("", query, new SQLiteParameter("JobNo", FetchDataParam.jobNo));
        }

        /// <summary>
        /// Replaces RegisteredItems immediately, then counts items per category type in the
        /// background.
        /// </summary>
        private void PopulateRegisteredItems()
        {
            RegisteredItems = new ObservableCollection<InspectionItemChartDataModel>();
            Task.Factory.StartNew(() =>
            {

                // Get category types from the DAL
                var categories = new CategoryType().Get(null).OrderBy(x => x.CategoryTypeId).ToList();

                // Build a list of chart data by querying counts for each category
                var chartData = new List<InspectionItemChartDataModel>();
                foreach (var cat in categories)
                {
                    // One query per category type: items whose item type belongs to that category
                    // type. A zero count leaves the type out of the pie.
                    double itemsCount = Convert.ToDouble(SQLiteHelper.ExecuteScalar(
                        "select count(*) from itemmaster where itemtype in (select distinct itemtypeid from itemtype where categorytypeid = " + cat.CategoryTypeId + ")", false));
                    if (itemsCount > 0)
                    {
                        chartData.Add(new InspectionItemChartDataModel
                        {
                            CategoryName = cat.CategoryTypeName,
                            TotalItems = itemsCount
                        });
                    }
                }

                // Update the UI on the UI thread
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Replaced whole on the UI thread before the series is rebuilt from it.
                    RegisteredItems = new ObservableCollection<InspectionItemChartDataModel>(chartData);
                    // Call the method to refresh/update the chart
                    UpdateRegisteredItemsChart();
                });
            });
        }

        /// <summary>
        /// Counts every corrective action per criticality, whatever its status, unlike the CorItems
        /// lists, which take only Open ones. Criticalities with a zero count are skipped, so
        /// labels[i] always names the series at temp[i]. For counts 3, 0 and 2, it builds two
        /// columns labelled with the first and third criticality names.
        /// </summary>
        private void PopulateCorrectiveActionsData()
        {
            Task.Run(() =>
            {
                // 1) Get the criticalities
                var allCriticalities = new Criticality()
                    .Get(null)
                    .OrderBy(c => c.CriticalityId)
                    .ToList();

                // 2) Build count data
                var criticalityDataCounts = allCriticalities
                    .Select(crit => new
                    {
                        Name = crit.CriticalityName,
                        ColorCode = crit.ColorCode,
                        Count = Convert.ToInt32(SQLiteHelper.ExecuteScalar(
                            $"SELECT COUNT(*) FROM corrective_actions WHERE criticalityid = {crit.CriticalityId}",
                            false))
                    })
                    .ToList();

                // 3) Update UI on the UI thread
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var temp = new SeriesCollection();
                    var labels = new List<string>();

                    foreach (var item in criticalityDataCounts)
                    {
                        if (item.Count == 0)
                        {
                            continue;
                        }

                        // Throws on a colour code it can't parse, which ends the dispatcher
                        // callback before the series are assigned.
                        Color columnColor = (Color)ColorConverter.ConvertFromString(item.ColorCode);

                        temp.Add(new ColumnSeries
                        {
                            Title = item.Name,
                            Values = new ChartValues<double> { item.Count },
                            Fill = new SolidColorBrush(columnColor),
                            DataLabels = true
                        });

                        labels.Add(item.Name);
                    }

                    // Assigned together, so the columns and the axis labels change in the same
                    // dispatcher pass.
                    CorActionSeries = temp;
                    CriticalityLabels = labels;
                });
            });
        }



    }


    /// <summary>
    /// Named group of CorActionData items; Series holds these. It raises no change notifications.
    /// </summary>
    public class CorActionSeriesData
    {
        #region Properties
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public ObservableCollection<CorActionData> Items { get; set; }

        #endregion

    }

    /// <summary>
    /// Only IsVisible raises PropertyChanged. Changes to Value, CriticalityName or ColorCode are
    /// not announced to bindings. IsVisible starts as true.
    /// </summary>
    public class CorActionPlotData : INotifyPropertyChanged
    {
        public double Value { get; set; }
        public string CriticalityName { get; set; }
        public string ColorCode { get; set; }
        private bool _isVisible = true;
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                // Raises the event only on a real change, so setting the same value again notifies
                // nobody.
                if (_isVisible != value)
                {
                    _isVisible = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Number raises PropertyChanged on every assignment, even with an unchanged value, while
    /// Category and CatColor never notify.
    /// </summary>
    public class CorActionData : INotifyPropertyChanged
    {
        #region Properties

        private float _number = 0;
        public event PropertyChangedEventHandler PropertyChanged;
        public string Category { get; set; }
        public string CatColor { get; set; }

        public float Number
        {
            get { return _number; }
            set
            {
                _number = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Number"));
                }
            }
        }
        #endregion
    }

}
