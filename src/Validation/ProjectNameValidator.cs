/*
 * Rejects a project name that is not a string, is empty, is the literal "New Project", or matches
 * the display name of another project in the main window's list, ignoring case.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Globalization;
using DRABELIO.Composite;

namespace DRABELIO.Validation
{
    class ProjectNameValidator:ValidationRule
    {
        public ProjectNameValidator()
        {
        }
        /// <summary>
        /// Id of the project being edited. The project with this id is skipped, so a project can
        /// keep its own name.
        /// </summary>
        public int ProjectId { get; set; }
        public override ValidationResult Validate(object value, CultureInfo ultureInfo)
        {
            if (value is String && !String.IsNullOrEmpty(value as String))
            {
                //检查项目名是否有重复
                string strValue = value as String;
                if (strValue != "New Project" && !String.IsNullOrEmpty(strValue))
                {
                    // With ProjectId 3, typing "alpha" fails if project 5 is named "Alpha", but
                    // passes if only project 3 has that name. Both names are uppercased with the
                    // current culture, not the culture passed in.
                    var project = DrabelioEnvironment.Instance.MainWindow.ProjectItems.FirstOrDefault<DrabelioProject>(p => p.DisplayName.ToUpper() == strValue.ToUpper() && p.ProjectEntity.ProjectId != ProjectId);
                    if (project == null)
                        return new ValidationResult(true, null);
                    else
                        return new ValidationResult(false, "There is another project with the same name, name should be unique");
                }
                    
            }
            return new ValidationResult(false, "The value is not a valid project name");
        }
    }
}
