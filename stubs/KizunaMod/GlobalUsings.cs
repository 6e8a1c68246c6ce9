// Replacement of the KizunaMod framework, written from its callers in this plug-in: the namespaces every file sees.
global using System;
global using System.Collections.Generic;
global using System.Linq;
global using UnityEngine;
global using UnityEngine.Networking;
global using RoR2;
global using EntityStates;
global using Object = UnityEngine.Object;
global using Random = UnityEngine.Random;
global using RoR2.Skills;
