/*
 * Returns Visible or Collapsed for a form field by matching the bound value, read as a code
 * string, against the field name passed as the converter parameter. Codes "1", "2", "19" and "39"
 * each have their own set of shown fields. Any other code, or a null value or parameter, collapses
 * the field. Code "1" also depends on the current organisation from Globals.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LiftingGear_Windows.Converters
{
    public class TestVisualFieldsDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays false unless a matching case sets it, so every unmatched path ends Collapsed.
            bool flag = false;
            if ((value != null) &&
                (parameter != null))
            {
                // Codes and field names use exact, case-sensitive equality, so "Size" matches but
                // "size" does not.
                switch (value.ToString())
                {
                    // Traced through the negated chain: a parameter equal to any of the ten
                    // unconditional names makes one term false, so the negation is true and "Size"
                    // gives Visible. An unlisted name such as "LoadCell" keeps every term true and
                    // gives Collapsed, unless it is "Comments". ReportType and IsTestLoad show
                    // only for "solnolor", and the four MPI/proof-load names show only for other
                    // organisations. The organisation is read only for those six names, because &&
                    // and || short-circuit.
                    case "1":
                        // Code "1" is an exclusion list: every field shows except those named,
                        // with Comments always shown. ReportType and IsTestLoad are hidden only
                        // for the "solnolor" organisation, while the four MPI/proof-load fields
                        // show only for it. The organisation compare is lower-cased, so its casing
                        // does not matter.
                        if(!((parameter.ToString()) != "DateLastThExam" &&
                            (parameter.ToString()) != "DateNextThExam" &&
                            (parameter.ToString()) != "Manufacturer" &&
                            (parameter.ToString()) != "ManufactureDate" &&
                            (parameter.ToString()) != "TestCertNum" &&
                            (parameter.ToString()) != "TestCertDate" &&
                            (parameter.ToString()) != "TesterCompany" &&
                            (parameter.ToString()) != "Quantity" &&
                            (parameter.ToString()) != "Size" &&
                            (parameter.ToString()) != "ExamParticularsForVisuals" &&
                            ((parameter.ToString()) != "ReportType" || !Globals.CurrentOrganization.Organization.ToLower().Equals("solnolor")) &&
                            ((parameter.ToString()) != "IsTestLoad" || !Globals.CurrentOrganization.Organization.ToLower().Equals("solnolor")) &&
                            ((parameter.ToString()) != "MPICertNum" || Globals.CurrentOrganization.Organization.ToLower().Equals("solnolor")) &&
                            ((parameter.ToString()) != "MPICertDate" || Globals.CurrentOrganization.Organization.ToLower().Equals("solnolor")) &&
                            ((parameter.ToString()) != "MPICompany" || Globals.CurrentOrganization.Organization.ToLower().Equals("solnolor")) &&
                            ((parameter.ToString()) != "ProofLoad" || Globals.CurrentOrganization.Organization.ToLower().Equals("solnolor"))) ||
                            (parameter.ToString()) == "Comments"
                            )
                        {
                            flag = true;
                        }
                        break;

                    // Code "2" is a plain inclusion list: "ProofLoad" gives Visible, while
                    // "DateLastThExam" gives Collapsed.
                    case "2":
                        if ((parameter.ToString()) == "Quantity" ||
                            (parameter.ToString()) == "Manufacturer" ||
                            (parameter.ToString()) == "ManufactureDate" ||
                            (parameter.ToString()) == "ExamParticularsForTest" ||
                            (parameter.ToString()) == "SWLForTest" ||
                            (parameter.ToString()) == "ProofLoad" ||
                            (parameter.ToString()) == "Size" ||
                            (parameter.ToString()) == "Comments")
                        {
                            flag = true;
                        }
                        break;

                    // Code "19" shows only these five fields, so "Size", which code "2" lists, is
                    // collapsed here.
                    case "19":
                        if ((parameter.ToString()) == "Quantity" ||
                            (parameter.ToString()) == "Manufacturer" ||
                            (parameter.ToString()) == "ManufactureDate" ||
                            (parameter.ToString()) == "ExamParticulars" ||
                            (parameter.ToString()) == "Comments")
                        {
                            flag = true;
                        }
                        break;
                    // Unlike the other codes, "39" does not list "Comments", so that field is
                    // collapsed for this code.
                    case "39":
                        if ((parameter.ToString()) == "SWLForTest" ||
                            (parameter.ToString()) == "ProofLoad" ||
                            (parameter.ToString()) == "MeasurementReading" ||
                            (parameter.ToString()) == "DrawingRefNo" ||
                            (parameter.ToString()) == "LoadCell")
                        {
                            flag = true;
                        }
                        break;
                }
            }
            return flag ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Returns the incoming value unchanged rather than mapping a Visibility back to a code.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
