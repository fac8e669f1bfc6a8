/*
 * Reads a Visual Studio solution file and, for each C# or VB project it lists, records the
 * project's full path and, when the project file describes an IIS-hosted web project, builds a
 * WebProject. Solution.Read drives the flow line by line, WebProject.Create parses each project
 * file as XML, and ProjectPlatform.Create turns each element carrying a Condition attribute into
 * flags and an output path. WebProject keeps the first Release x86 and first Release AnyCPU
 * platforms found before the project extensions element. Results accumulate in the Solution's
 * dictionary and list across calls to Read.
 */
using System;
using System.Xml;
using Helpers.Extensions;

namespace Helpers.VisualStudio
{
    [Serializable]
    public class ProjectPlatform
    {
        bool _isDebug;
        bool _isRelease;
        bool _isAnyCpu;
        bool _isX86;
        string _outputPath;

        /// <summary>
        /// Is this for a debug build
        /// </summary>
        public bool IsDebug { get { return _isDebug; } set { _isDebug = value; } }
        /// <summary>
        /// Is this for a release build
        /// </summary>
        public bool IsRelease { get { return _isRelease; } set { _isRelease = value; } }
        /// <summary>
        /// Is this supposed to be AnyCPU
        /// </summary>
        public bool IsAnyCpu { get { return _isAnyCpu; } set { _isAnyCpu = value; } }
        /// <summary>
        /// Is this supposed to be x86
        /// </summary>
        public bool IsX86 { get { return _isX86; } set { _isX86 = value; } }
        /// <summary>
        /// Will output the obj or bin directory
        /// </summary>
        public string OutputPath { get { return _outputPath; } set { _outputPath = value; } }

        public ProjectPlatform() { }

        /// <summary>
        /// Flags come from case-insensitive substring tests on the condition text, so more than one
        /// can be true; for example the condition '$(Configuration)|$(Platform)' == 'Release|x86'
        /// sets IsRelease and IsX86 and leaves IsDebug and IsAnyCpu false.
        /// </summary>
        private ProjectPlatform(XmlNode propertyGroupNode, XmlAttribute conditionAttribute)
        {
            string condition = conditionAttribute.Value;
            _isDebug = condition.IndexOf("Debug", StringComparison.OrdinalIgnoreCase) >= 0;
            _isRelease = condition.IndexOf("Release", StringComparison.OrdinalIgnoreCase) >= 0;
            _isAnyCpu = condition.IndexOf("AnyCPU", StringComparison.OrdinalIgnoreCase) >= 0;
            _isX86 = condition.IndexOf("x86", StringComparison.OrdinalIgnoreCase) >= 0;

            // Each OutputPath child that is not empty overwrites the one before, so the last one
            // wins and is stored trimmed; with none, OutputPath stays null.
            foreach (XmlNode childNode in propertyGroupNode.ChildNodes)
            {
                if (childNode.Name.Equals("OutputPath", StringComparison.OrdinalIgnoreCase))
                {
                    string path = childNode.InnerText;
                    if (!StringHelper.IsNullOrEmpty(path))
                    {
                        _outputPath = path.Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Returns a platform for any node carrying a Condition attribute, matched
        /// case-insensitively, whatever the element's name; a null node, a node without attributes,
        /// or one without Condition gives null.
        /// </summary>
        public static ProjectPlatform Create(XmlNode xmlNode)
        {
            if (xmlNode == null) return null;
            if (IEnumerableHelper.IsNullOrEmpty(xmlNode.Attributes)) return null;

            foreach (XmlAttribute attribute in xmlNode.Attributes)
            {
                if (attribute.Name.Equals("Condition", StringComparison.OrdinalIgnoreCase))
                {
                    return new ProjectPlatform(xmlNode, attribute);
                }
            }

            return null;
        }
    }

    [Serializable]
    public class Solution
    {
        System.Collections.Generic.Dictionary<string, string> _projectPaths = new System.Collections.Generic.Dictionary<string, string>();
        System.Collections.Generic.List<WebProject> _webProjects = new System.Collections.Generic.List<WebProject>();

        /// <summary>
        /// Gets the project paths that were read
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> ProjectPaths { get { return _projectPaths; } }
        /// <summary>
        /// Gets the web projects that were read
        /// </summary>
        public System.Collections.Generic.List<WebProject> WebProjects { get { return _webProjects; } }

        /// <summary>
        /// Read adds to the existing dictionary and list without clearing them, and it opens each
        /// referenced project file while the solution file is still open.
        /// </summary>
        public void Read(string fileName)
        {
            using (System.IO.StreamReader streamReader = new System.IO.StreamReader(fileName))
            {
                string solutionFilePath = System.IO.Path.GetDirectoryName(fileName);
                while (!streamReader.EndOfStream)
                {
                    string line = streamReader.ReadLine();
                    // Only lines starting with Project, compared ordinally and so
                    // case-sensitively, are parsed; all other solution lines are skipped.
                    if (StringHelper.IsNotNullOrEmpty(line) && line.StartsWith("Project", StringComparison.Ordinal))
                    {
                        string projectName = StringHelper.Substring(line, "=", ",");
                        projectName = projectName.Replace('"', ' ').Trim();

                        string projectPath = StringHelper.Substring(line, ",");
                        projectPath = StringHelper.Substring(projectPath, "\"", "\"");
                        // Entries whose quoted path does not end in .csproj or .vbproj are ignored
                        // and neither recorded nor opened.
                        if (projectPath.EndsWith(".csproj", StringComparison.OrdinalIgnoreCase) || projectPath.EndsWith(".vbproj", StringComparison.OrdinalIgnoreCase))
                        {
                            // A relative path is resolved against the solution's directory; for
                            // example solution C:\Work\App.sln with Web\Web.csproj gives
                            // C:\Work\Web\Web.csproj, while an absolute path is kept.
                            projectPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(solutionFilePath, projectPath));

                            // Dictionary.Add throws ArgumentException when two projects share a
                            // name, which ends the read with the entries so far kept.
                            _projectPaths.Add(projectName, projectPath);
                            using (System.IO.StreamReader projectFile = new System.IO.StreamReader(projectPath))
                            {
                                string projectFileText = projectFile.ReadToEnd();
                                // Every matching project's path is recorded, but only those that
                                // Create accepts are added as web projects.
                                WebProject webProject = WebProject.Create(projectName, projectPath, projectFileText);
                                if (webProject != null)
                                {
                                    _webProjects.Add(webProject);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    [Serializable]
    public class WebProject
    {
        string _folder;
        Uri _uri;
        ProjectPlatform _releaseAnyCpu;
        ProjectPlatform _releaseX86;
        string _name;
        string _physicalPath;

        /// <summary>
        /// Whats the folder for this project
        /// </summary>
        public string Folder { get { return _folder; } set { _folder = value; } }
        /// <summary>
        /// Whats the uri to view this project
        /// </summary>
        public Uri Uri { get { return _uri; } set { _uri = value; } }
        /// <summary>
        /// Whats the release anycpu platform
        /// </summary>
        public ProjectPlatform ReleaseAnyCpu { get { return _releaseAnyCpu; } set { _releaseAnyCpu = value; } }
        /// <summary>
        /// Whats the release x86 platform
        /// </summary>
        public ProjectPlatform ReleaseX86 { get { return _releaseX86; } set { _releaseX86 = value; } }
        /// <summary>
        /// Whats the name of this project
        /// </summary>
        public string Name { get { return _name; } set { _name = value; } }
        /// <summary>
        /// Whats the physical path to this project
        /// </summary>
        public string PhysicalPath { get { return _physicalPath; } set { _physicalPath = value; } }

        public WebProject() { }

        public static WebProject Create(string name, string physicalPath, string projectFileText)
        {
            // A plain text search for <WebProjectProperties> rejects other projects before the
            // costlier XML parse.
            if (string.IsNullOrEmpty(projectFileText)) return null;
            if (projectFileText.IndexOf("<WebProjectProperties>", StringComparison.OrdinalIgnoreCase) < 0) return null;

            System.Xml.XmlDocument projectFile = new System.Xml.XmlDocument();
            // Both resolvers are null, so the parse does not fetch external DTDs or entities that
            // the project file refers to.
            projectFile.XmlResolver = null;
            using (System.IO.StringReader stringReader = new System.IO.StringReader(projectFileText))
            {
                projectFile.Load(new System.Xml.XmlTextReader(stringReader) { XmlResolver = null });
            }

            System.Xml.XmlElement root = projectFile.DocumentElement;
            if (root == null) return null;

            ProjectPlatform platform;
            ProjectPlatform releaseAnyCpu = null;
            ProjectPlatform releaseX86 = null;
            // Only the root's direct children are examined, in document order; the method returns
            // as soon as a qualifying ProjectExtensions node is seen, so platform elements after
            // it are not recorded.
            foreach (System.Xml.XmlNode node in root.ChildNodes)
            {
                platform = ProjectPlatform.Create(node);
                if (platform != null)
                {
                    if (platform.IsRelease)
                    {
                        // The ?? keeps the first match: with two Release|x86 groups the first is
                        // stored and the second ignored, and a condition naming both x86 and
                        // AnyCPU fills both slots with the same object.
                        releaseX86 = releaseX86 ?? (platform.IsX86 ? platform : null);
                        releaseAnyCpu = releaseAnyCpu ?? (platform.IsAnyCpu ? platform : null);
                    }
                }
                else if (node.Name.Equals("ProjectExtensions"))
                {
                    // Nodes without a Condition are checked for ProjectExtensions by an ordinal,
                    // case-sensitive name match, and that node's inner XML is searched as text for
                    // the web project block.
                    string webProjectNode = StringHelper.Substring(node.InnerXml, "<WebProjectProperties>", "</WebProjectProperties>");
                    if (!StringHelper.IsNullOrEmpty(webProjectNode))
                    {
                        // Only IIS-hosted projects qualify: UseIIS must read True, ignoring case
                        // and surrounding space; otherwise the loop continues and, with no later
                        // match, null is returned.
                        if (StringHelper.Substring(webProjectNode, "<UseIIS>", "</UseIIS>").Trim().Equals("True", StringComparison.OrdinalIgnoreCase))
                        {
                            string systemUrl = (StringHelper.Substring(webProjectNode, "<IISUrl>", "</IISUrl>") ?? "").Trim();
                            if (!StringHelper.IsNullOrEmpty(systemUrl))
                            {
                                Uri uri = null;
                                // The URL may be absolute or relative; text that Uri.TryCreate
                                // rejects makes this node count for nothing.
                                if (Uri.TryCreate(systemUrl, UriKind.RelativeOrAbsolute, out uri))
                                {
                                    // Folder is the directory of the project file, for example
                                    // C:\Work\Web for C:\Work\Web\Web.csproj.
                                    return new WebProject()
                                    {
                                        _folder = System.IO.Path.GetDirectoryName(physicalPath),
                                        _name = name,
                                        _physicalPath = physicalPath,
                                        _releaseAnyCpu = releaseAnyCpu,
                                        _releaseX86 = releaseX86,
                                        _uri = uri
                                    };
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }


        public override string ToString()
        {
            // A relative IIS URL has no absolute path, so its own text is shown.
            return _uri == null ? string.Empty : _uri.IsAbsoluteUri ? _uri.AbsolutePath : _uri.OriginalString;
        }
    }
}
