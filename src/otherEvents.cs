/*
 * Declares delegate types for configuration-change and gradient-update notifications.
 */
using System;

namespace EltaVik.SigmaDrawerUtil;

public delegate void ConfigChangedEventHandler(CustomProperty property, String nodeName);

[Serializable]
public delegate void DrawerUpdateEventHandler(GradientColors colors);
