/*
 * Registers a configuration node with the vault's admin configurations and gives it a dashboard
 * HTML generator, a validator and a change handler. Validation is passed to
 * ConfigProcessor.validate. When a saved change arrives, the handler first stores the new
 * configuration on the application. Then, unless dismissChanges is set, it queues a background
 * task that carries both the old and the new configuration. Any exception in that handler goes to
 * the event log and is not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MFiles.VAF.AppTasks;
using MFiles.VAF.Common;
using MFiles.VAF.Configuration;
using MFiles.VAF.Configuration.AdminConfigurations;
using RensaZo.Configuration;
using MFiles.VAF.Configuration.Domain.Dashboards;

namespace RensaZo
{
    class AdminConfiguration
    {
        /// <summary>
        /// Node returned by AddSimpleConfigurationNode; the constructor sets its Validator and
        /// subscribes to its Changed event.
        /// </summary>
        ConfigurationNode<RensaZoConfigurationV2> config;
        VaultApplication app;
        /// <summary>
        /// When true, the change handler still updates app.Configuration but does not queue the
        /// update task; the constructor starts it as false.
        /// </summary>
        public bool dismissChanges;


        public AdminConfiguration(VaultApplication app, string name, IAdminConfigurations adminconfig)
        {
            this.app = app;
            this.dismissChanges = false;
            // The generator is passed as a delegate, so the dashboard HTML is built each time the
            // node asks for it, not once here.
            this.config = adminconfig.AddSimpleConfigurationNode<RensaZoConfigurationV2>(name, RensaZoDashboardGenerator);
            this.config.Validator = this.RensaZoValidator;
            this.config.Changed += RensaZoChangedHandler;
        }

        string RensaZoDashboardGenerator()
        {
            var dashboard = new StatusDashboard();

            var panelLogo = new DashboardPanel();

            // Reads the image from the "resource" folder under the application's base directory
            // and turns it into a data URI, so the HTML embeds the image inline.
            var imageDataUri = DashboardHelper.ImageFileToDataUri(System.IO.Path.Combine(AppContext.BaseDirectory, "resource", "dashbd_vpn.png"));

            // Panel content in order: description paragraphs, the image as the background of a
            // 420px-high div, the four notations, a rule, then the open-source module list.
            panelLogo.InnerContent = new DashboardContentCollection
            {
                new DashboardCustomContent("<p style='margin-left:10px; margin-top:10px'>M-Files Process Maps is a document vault application which allows M-Files users to 'draw' BPMN maps, flowcharts and concept maps by dragging symbols, shapes and even M-Files Objects on a canvas, insert metadata as texts or create links between M-Files objects. Further on, these maps can be made interactive to browse M-Files content, create new documents from template and much more. The M-Files Process Maps enhances the M-Files user experience and lets the users navigate through maps to M-Files content in a new intuitive and visual way.</p>"),
                new DashboardCustomContent(string.Format("<div style='background-image: url({0}); background-size: contain;  background-position: center; background-repeat: no-repeat; backgroup-color: #CCC; padding: 0px; height:420px;  margin-left:10px; margin-top:10px; '></div>", imageDataUri)),
                new DashboardCustomContent("<p style='margin-left:10px; margin-top:10px'>Configuration of the Process Maps allows to map M-Files Objects and Classes with the pre-defined symbol sets of the modeling notations:</p>"),
                new DashboardCustomContent("<p style='margin-left:10px; margin-top:10px'>BPMN — Collaboration Diagrams</p>"),
                new DashboardCustomContent("<p style='margin-left:10px; margin-top:5px'>FLOW — Traditional Flowcharts</p>"),
                new DashboardCustomContent("<p style='margin-left:10px; margin-top:5px'>EPC — Event driven Process Chains</p>"),
                new DashboardCustomContent("<p style='margin-left:10px; margin-top:5px'>VCD — Portfolio Maps / Value Chain Diagrams</p>"),
                new DashboardCustomContent("<p style='margin-left:10px; margin-top:10px'>Also general settings for the user interface can be made.</p>"),
                new DashboardCustomContent("<hr/>"),
                new DashboardCustomContent("<p style='margin-left:10px; margin-top:10px'>M-Files Process Maps uses the following open source modules:</p>"),
                new DashboardCustomContent("<ul style='padding-left:20px; margin-left:10px; margin-top:10px'>"+
                "<li style='margin-bottom:5px'>FontAwesome: SIL OFL 1.1 and MIT " + createAnchor("http://fontawesome.io/3.2.1/license/")+ "</li>" +
                "<li style='margin-bottom:5px'>Google Material Icon Font: Apache 2.0 - " + createAnchor("https://google.github.io/material-design-icons/")+ "</li>" +
                "<li style='margin-bottom:5px'>jQuery: MIT-License " + createAnchor("https://jquery.org/license/")+ "</li>" +
                "<li style='margin-bottom:5px'>jQuerUI; Public Domain: "+ createAnchor("https://github.com/jquery/jquery-ui/blob/master/LICENSE.txt")+ "</li>" +
                "<li style='margin-bottom:5px'>jQuery DialogExtend: MIT - " + createAnchor("https://github.com/ROMB/jquery-dialogextend/blob/master/LICENSE.md")+ "</li>" +
                "<li style='margin-bottom:5px'>Ace Editor: BSD - " + createAnchor("https://github.com/ajaxorg/ace/blob/master/LICENSE") + "</li>" +
                "</ul>")
            };

            dashboard.Contents.Add(panelLogo);

            // Renders the whole dashboard to the HTML string that the node displays.
            return dashboard.ToString();
        }

        /// <summary>
        /// When text is null the href is also shown as the link text, e.g. createAnchor("x") gives
        /// "&lt;a href='x'&gt;x&lt;/a&gt;"; both values are concatenated as given.
        /// </summary>
        string createAnchor(string href, string text = null)
        {
            return "<a href='" + href + "'>" + (text ?? href) + "</a>";
        }



        IEnumerable<ValidationFinding> RensaZoValidator(RensaZoConfigurationV2 arg)
        {
            // Whatever findings ConfigProcessor.validate yields are what the node reports for this
            // configuration.
            return ConfigProcessor.validate(arg);
        }
        void RensaZoChangedHandler(RensaZoConfigurationV2 oldConfig, RensaZoConfigurationV2 newConfig)
        {
            try
            {
                // Assigned before the dismissChanges check, so the in-memory configuration stays
                // current even when no task is queued.
                app.Configuration = newConfig;
                if (dismissChanges) { return; }
                // Queues on the permanent vault with queue id "RensaZo.Configuration" and task
                // type "UpdateConfiguration"; the directive carries both configurations so the
                // task can compare old with new.
                app.TaskManager.AddTask(
                    app.PermanentVault,
                    "RensaZo.Configuration",
                    "UpdateConfiguration",
                    new ConfigurationUpdateTaskDirective(oldConfig, newConfig)
                );
            }
            catch (Exception ex)
            {
                // Failures in the assignment or in queuing are logged under the source "RensaZo"
                // and swallowed, so the Changed event does not see the exception.
                SysUtils.ReportErrorToEventLog("RensaZo", ex);
            }
        }
    }
}
