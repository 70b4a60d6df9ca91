// Stand-in for DevExpress's data grid columns: each registers with its grid and formats its field's values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace DevExpress.Blazor
{
    public class DxDataGridColumn : ComponentBase
    {
        [CascadingParameter]
        private List<DxDataGridColumn> GridColumns { get; set; }

        [Parameter] public string Field { get; set; }
        [Parameter] public string Caption { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public DataGridTextAlign TextAlignment { get; set; }
        [Parameter] public string DisplayFormat { get; set; }
        [Parameter] public RenderFragment<object> DisplayTemplate { get; set; }
        [Parameter] public int SortIndex { get; set; } = -1;
        [Parameter] public DataGridColumnSortOrder SortOrder { get; set; }
        [Parameter] public bool? AllowFilter { get; set; }
        [Parameter] public bool AllowGroup { get; set; } = true;

        protected override void OnInitialized()
        {
            GridColumns?.Add(this);
        }

        public object GetValue(object item) => item.GetType().GetProperty(Field)?.GetValue(item);

        public string FormatValue(object item)
        {
            var value = GetValue(item);
            return value is IFormattable formattable && DisplayFormat != null ? formattable.ToString(DisplayFormat, null) : value?.ToString();
        }

        /// <summary>
        /// The choices of the filter row's select, or null for a text box
        /// </summary>
        public virtual Task<IEnumerable<string>> LoadFilterItems(CancellationToken token) => Task.FromResult<IEnumerable<string>>(null);
    }

    public class DxDataGridDateEditColumn : DxDataGridColumn
    {
    }

    public class DxDataGridSpinEditColumn : DxDataGridColumn
    {
    }

    public class DxDataGridComboBoxColumn<T> : DxDataGridColumn
    {
        [Parameter] public Func<CancellationToken, Task<IEnumerable<T>>> DataAsync { get; set; }

        public override async Task<IEnumerable<string>> LoadFilterItems(CancellationToken token)
        {
            return DataAsync == null ? null : (await DataAsync(token))?.Select(item => item?.ToString()).ToList();
        }
    }
}
