using EvdeMex.App.ReversiD.Common.Essentials;
using Newtonsoft.Json;
using SimpleJSON;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Common.Interfaces
{
    public interface IStamp
    {
        string Id { get; }
        int[] SetIndex { get; }
    }
}
