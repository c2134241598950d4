/*
 * Fills the given day, month and year dropdowns: days 1 to 31 as plain numbers, months as
 * invariant-culture English names with their number as the value, and years from ten years ago
 * through the current year.
 */
using System;
using System.Globalization;
using System.Web.UI.WebControls;

namespace InventoryStockCount
{
    public class DateDropdownItem
    {
        public static void CreateDateDropdownList(ref DropDownList ddl)
        {
            for (int i = 1; i <= 31; i++)
                ddl.Items.Add(i.ToString());
        }

        public static void CreateMonthDropdownList(ref DropDownList ddl)
        {
            for (int i = 1; i <= 12; i++)
                ddl.Items.Add(new ListItem(CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(i), i.ToString()));
        }

        public static void CreateYearDropdownList(ref DropDownList ddl)
        {
            for (int i = DateTime.Now.Year - 10; i <= DateTime.Now.Year; i++)
                ddl.Items.Add(i.ToString());
        }
    }
}
