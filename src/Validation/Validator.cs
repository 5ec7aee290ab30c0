/*
 * Walks a WPF visual tree and forces validation of every data binding that carries validation
 * rules, returning false if any of them ends in error. For each element, GetDPs finds the public
 * static DependencyProperty fields of its type by reflection and caches the list per type in a
 * static dictionary; IsValid then checks each bound property and recurses into the visual
 * children. Elements are still checked after a failure, so all error indicators get updated.
 * Exceptions are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using log4net;

namespace DRABELIO.Validation
{
    public static class Validator
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(Validator));
        /// <summary>
        /// Shared by every call for the process lifetime; entries are never removed.
        /// </summary>
        private static readonly Dictionary<Type, List<DependencyProperty>> PropertiesReflectionChace = new Dictionary<Type, List<DependencyProperty>>();

        /// <summary>
        /// Bring list of dependency property of a given class
        /// </summary>
        /// <param name="t"></param>
        /// <param name="doNotuseCache"></param>
        /// <returns></returns>
        private static IEnumerable<DependencyProperty> GetDPs(Type t, bool doNotuseCache)
        {
            try
            {
                // doNotuseCache both skips reading the cache and skips storing the result.
                if (!doNotuseCache)
                {
                    if (PropertiesReflectionChace.ContainsKey(t))
                    {
                        return PropertiesReflectionChace[t];
                    }
                }
                // FlattenHierarchy with Static includes public static fields declared on base
                // classes, so inherited properties such as those of Control are found too.
                var fields =
                    t.GetFields(BindingFlags.Static |
                                BindingFlags.Public |
                                BindingFlags.FlattenHierarchy |
                                BindingFlags.GetProperty);
                // GetValue(null) works because the fields are static; only fields typed exactly
                // DependencyProperty are taken.
                var properties = (from field in fields
                                  where field.FieldType == typeof (DependencyProperty)
                                  select (DependencyProperty) field.GetValue(null)).ToList();
                if (!doNotuseCache)
                {
                    PropertiesReflectionChace.Add(t, properties);
                }

                return properties;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
            return null;
        }


        /// <summary>
        /// Validate all dependency properties with binding Has ValidationRules
        /// </summary>
        public static bool IsValid(DependencyObject parent)
        {
            return IsValid(parent, false);
        }

        /// <summary>
        /// Validate all dependency properties with binding Has ValidationRules
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="doNotuseCache"></param>
        public static bool IsValid(DependencyObject parent, bool doNotuseCache)
        {
            bool returnValue = true;
            try
            {
                // Validate all the bindings on the parent
                foreach (DependencyProperty property in GetDPs(parent.GetType(), doNotuseCache))
                {
                    // Only bound properties whose binding has validation rules are re-run; others
                    // are left alone.
                    if (BindingOperations.IsDataBound(parent, property))
                    {
                        Binding b = BindingOperations.GetBinding(parent, property);
                        if (b != null)
                        {
                            if (b.ValidationRules.Count > 0)
                            {
                                BindingExpression be = BindingOperations.GetBindingExpression(parent, property);
                                if (be != null)
                                {
                                    // OneWay and OneTime bindings never write to the source, so
                                    // they are refreshed from it instead; other modes push the
                                    // target value to the source, which runs the validation rules.
                                    switch (b.Mode)
                                    {
                                        case BindingMode.OneWay:
                                        case BindingMode.OneTime:
                                            be.UpdateTarget();
                                            break;
                                        default:
                                            be.UpdateSource();
                                            break;
                                    }
                                    // HasError reflects the update just made.
                                    if (be.HasError)
                                        returnValue = false;
                                }
                            }
                        }
                    }
                }
            
                //validate The children
                for (int i = 0; i != VisualTreeHelper.GetChildrenCount(parent); i++)
                {
                    // Children go through the one-argument overload, so the cache is used below
                    // the top element even when doNotuseCache is true.
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                    // A failing child does not stop the loop, so every subtree is still validated.
                    if (!IsValid(child))
                    {
                        returnValue = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception mid-walk is logged and the result so far is returned, so elements
                // not yet visited count as valid.
                Log.Error(ex.Message, ex);

            }
            return returnValue;
        }
    }
}
