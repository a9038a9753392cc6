/*
 * Draws a driving HUD from the player's current vehicle, showing seatbelt, cruise, speed, gear,
 * turbo, heat, fuel and oil. It also sends help-text and chat messages. WriteUI reads the vehicle
 * values and passes each label to AddText, which styles and draws one string at a screen position.
 */
using System;
using CitizenFX.Core;
using static CitizenFX.Core.Native.API;
using static CitizenFX.Core.UI.Screen;

namespace MyResource
{
    class MyUI : BaseScript
    {
        /// <summary>
        /// Font index shared by every AddText call.
        /// </summary>
        int font = 7;

        /// <summary>
        /// IsSeatBelt decides whether the seatbelt label is drawn at all, while seatBeltState and
        /// cruiseControl choose green when true and red when false. The player must be in a
        /// vehicle, since Speed is read straight from CurrentVehicle.
        /// </summary>
        public void WriteUI(bool IsSeatBelt, bool seatBeltState, bool cruiseControl)
        {
            int vehicleId = GetVehiclePedIsIn(GetPlayerPed(-1), false);
            // Speed is in metres per second, so multiplying by 3.6 gives km/h; 20
            // m/s shows as 72.
            float kmh = Game.PlayerPed.CurrentVehicle.Speed * 3.6f;
            float fuelLevel = GetVehicleFuelLevel(vehicleId);
            float oilLevel = GetVehicleOilLevel(vehicleId);
            int gear = GetVehicleCurrentGear(vehicleId);
            float engineTemp = GetVehicleEngineTemperature(vehicleId);
            float turboPressure = GetVehicleTurboPressure(vehicleId);

            if (IsSeatBelt)
            {
                string seatBeltModifier = "~g~SEATBELT";
                if (!seatBeltState)
                    seatBeltModifier = "~r~SEATBELT";
                // Positions are fractions of screen width and height, so 0.01, 0.05 sits near the
                // top-left corner.
                AddText(seatBeltModifier, 0.7f, new Vector2(0.01f, 0.05f));


            }

            string cruiseModifier = "~g~CRUISE";
            if (!cruiseControl)
                cruiseModifier = "~r~CRUISE";
            AddText(cruiseModifier, 0.7f, new Vector2(0.01f, 0.1f));


            // Floor drops the fraction, so 72.9 km/h shows as 72.
            AddText(Math.Floor(kmh).ToString(), 1f, new Vector2(0.9f, 0.85f));
            AddText("KM/H", 0.4f, new Vector2(0.95f, 0.87f));

            AddText("Gear:", 0.4f, new Vector2(0.9f, 0.82f));
            AddText(gear.ToString(), 1f, new Vector2(0.95f, 0.8f));

            AddText("Turbo", 0.5f, new Vector2(0.17f, 0.815f));
            AddText("Pressure: ", 0.3f, new Vector2(0.215f, 0.83f));
            // Shows one decimal place, so a pressure of 0.47 shows as 0.5.
            AddText(turboPressure.ToString("0.0"), 0.65f, new Vector2(0.23f, 0.8f));


            AddText("Heat: ", 0.5f, new Vector2(0.17f, 0.865f));
            AddText(Math.Floor(engineTemp).ToString(), 0.65f, new Vector2(0.23f, 0.85f));

            AddText("Fuel: ", 0.5f, new Vector2(0.17f, 0.915f));
            AddText(Math.Floor(fuelLevel).ToString(), 0.65f, new Vector2(0.23f, 0.9f));

            AddText("Oil: ", 0.5f, new Vector2(0.17f, 0.965f));
            AddText(oilLevel.ToString("0.0"), 0.7f, new Vector2(0.23f, 0.95f));
        }

        /// <summary>
        /// Font, scale and outline are set again before each begin/end pair because these style
        /// calls apply only to the next text drawn.
        /// </summary>
        public void AddText(string content, float scale, Vector2 position)
        {
            SetTextFont(font);
            SetTextScale(scale, scale);
            SetTextOutline();
            BeginTextCommandDisplayText("STRING");
            AddTextComponentSubstringPlayerName(content);
            EndTextCommandDisplayText(position.X, position.Y);

        }

        public void Notification(string message)
        {
            SetTextComponentFormat("STRING");
            AddTextComponentString(message);
            // Shows the queued string as help text, and the last argument is its display duration.
            DisplayHelpTextFromStringLabel(0, false, false, 10000);
        }

        public void ChatMessage(string message)
        {
            // Sends the message to the local chat in grey, with multiline allowed and "Me" as the
            // author.
            TriggerEvent("chat:addMessage", new
            {
                color = new[] { 200, 200, 200 },
                multiline = true,
                args = new[] { "Me", message }
            });

        }
    }
}
