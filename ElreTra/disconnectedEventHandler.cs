/*
 * Declares the handler signature for disconnect notifications, which carry plain EventArgs without
 * message data.
 */
using System;

namespace ElreTra
{
   public delegate void disconnectedEventHandler(object sender, EventArgs e);
}
