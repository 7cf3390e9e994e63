/*
 * Installer class run by the setup framework. Before the main program installs, it creates the
 * current user's Software\Expo registry key with an ApplicationPath value and creates an empty
 * file in the system folder. Before uninstall, it removes both. The registry key serves as an
 * existing-install marker: when it is already present, the pre-install hook exits early.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using Microsoft.Win32;
using System.IO;

namespace Install
{
    /// <summary>
    /// RunInstaller(true) lets installer tools find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class Preinstall : Installer
    {
        #region Component Designer generated code
        
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        public Preinstall() : base() 
        {
            InitializeComponent();            
        }

        //主程序安装前自动执行
        protected override void OnBeforeInstall(System.Collections.IDictionary savedState)
        {            
            // The key is opened writable, and null means it does not exist yet.
            RegistryKey expoReg = Registry.CurrentUser.OpenSubKey("Software\\Expo", true);
            if (expoReg == null)
            { //Software\\Expo 用于存储程序创建的注册表信息
                RegistryKey AppReg = Registry.CurrentUser.CreateSubKey("Software\\Expo");
                AppReg.SetValue("ApplicationPath", "001x0");
                AppReg.Close();
            }
            else
            {
                expoReg.Close();
                // An existing key ends the hook here, so neither the file step nor the base
                // install hook runs.
                base.Dispose();
                return;
            }            
            Registry.CurrentUser.Close();

            if( !File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\20100919Project.dll"))
            {
                // The file is created empty, and only when no file of that name exists.
                File.Create(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\20100919Project.dll");
            }
            base.OnBeforeInstall(savedState);
        }

        // 主程序卸载前自动执行
        protected override void OnBeforeUninstall(System.Collections.IDictionary savedState)
        {
            RegistryKey softwareReg = Registry.CurrentUser.OpenSubKey("Software", true);
            // Passing false means a missing Expo key raises no error.
            softwareReg.DeleteSubKey("Expo", false);
            softwareReg.Close();

            if( File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\20100919Project.dll") )
            {
                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\20100919Project.dll");
            }
            base.OnBeforeUninstall(savedState);
        }
    }
}
