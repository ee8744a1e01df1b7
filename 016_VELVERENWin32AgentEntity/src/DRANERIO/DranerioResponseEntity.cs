/*
 * Parses a DRANERIO response whose messages carry a command payload and a receive time.
 * Deserialize reads the V2 shape first. If Newtonsoft throws a JsonException, it reads the V1
 * shape instead, where the receive time is an object of hour, minute, second and nanoseconds, and
 * ConvertToV2 maps each message into the V2 types. Empty input, and a V1 body without messages,
 * both give an entity whose Messages is null.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace VELVEREN.Win32.Agent.Entity.DRANERIO
{
    public class DranerioResponseEntity
    {
        public MessageEntity[] Messages { get; set; }
    }


    public class DranerioResponseEntityV1
    {
        public MessageEntityV1[] Messages { get; set; }
    }

    public static class DranerioResponseParser
    {
        public static DranerioResponseEntity Deserialize(string json)
        {
            // Null, empty or whitespace-only input skips parsing.
            if (string.IsNullOrWhiteSpace(json))
            {
                return new DranerioResponseEntity
                {
                    Messages = null
                };

            }

            try
            {
                return JsonConvert.DeserializeObject<DranerioResponseEntity>(json);
            }
            catch (JsonException knownError)
            {
                try
                {
                    return ConvertToV2(JsonConvert.DeserializeObject<DranerioResponseEntityV1>(json));
                }
                catch (JsonException unknownError)
                {
                    // Both errors are kept: their messages go into the text and the exceptions
                    // into an AggregateException.
                    throw new JsonSerializationException(
                        $"DRANERIO response deserialize failed for both V2 and V1 contracts. V2: {knownError.Message}. V1: {unknownError.Message}",
                        new AggregateException(knownError, unknownError));
                }
            }
        }

        private static DranerioResponseEntity ConvertToV2(DranerioResponseEntityV1 response)
        {
            if (response?.Messages == null)
            {
                return new DranerioResponseEntity
                {
                    Messages = null
                };
            }

            // A null message still yields an element with null Payload and ReceiveDate, so the
            // count matches the input.
            return new DranerioResponseEntity
            {
                Messages = response.Messages
                    .Select(message => new MessageEntity
                    {
                        Payload = message?.Payload,
                        ReceiveDate = ToDateTimeOffset(message?.ReceiveDate)
                    })
                    .ToArray()
            };
        }

        private static DateTimeOffset? ToDateTimeOffset(DranerioReceiveDateV1 receiveDate)
        {
            if (receiveDate == null)
            {
                return null;
            }

            // Any field out of range drops the whole time to null instead of throwing.
            if (receiveDate.Hour < 0 || receiveDate.Hour > 23 ||
                receiveDate.Minute < 0 || receiveDate.Minute > 59 ||
                receiveDate.Second < 0 || receiveDate.Second > 59 ||
                receiveDate.Nano < 0 || receiveDate.Nano > 999999999)
            {
                return null;
            }

            // Only the time of day survives, placed on 1 January of year 1 at UTC. Nano/100 turns
            // nanoseconds into 100 ns ticks and truncates, so Hour 13, Minute 5, Second 7, Nano
            // 250 gives 13:05:07 plus 2 ticks.
            return new DateTimeOffset(1, 1, 1, receiveDate.Hour, receiveDate.Minute, receiveDate.Second, TimeSpan.Zero)
                .AddTicks(receiveDate.Nano / 100);
        }
    }

    public class MessageEntity
    {
        public PayloadEntity Payload { get; set; }
        public DateTimeOffset? ReceiveDate { get; set; }
    }

    public class MessageEntityV1
    {
        public PayloadEntity Payload { get; set; }
        public DranerioReceiveDateV1 ReceiveDate { get; set; }
    }


    public class DranerioReceiveDateV1
    {
        public int Hour { get; set; }
        public int Minute { get; set; }
        public int Second { get; set; }
        public long Nano { get; set; }
    }

    public class PayloadEntity
    {
        public string Command { get; set; }
        public string AdditionalNotificationData { get; set; }
    }
}
