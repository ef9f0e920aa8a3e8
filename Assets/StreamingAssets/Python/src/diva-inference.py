"""Diva's voxel-learning inference: answers each packet of voxels with their classes, by the saved classifier.

Diva sends the data size, the number of packets and the number of features per packet; then, per packet,
each feature (name frame, then size bytes), and reads back size bytes: each voxel's class.
"""
import pickle

from diva_voxel_learning import arguments, classify, connect, receive_arrays, receive_text

args = arguments()
with open(args.classifier, "rb") as file:
    classifier = pickle.load(file)

with connect(args) as connection:
    size, packets, count = (int(receive_text(connection)) for _ in range(3))
    known = {}
    for _ in range(packets):
        features = receive_arrays(connection, count, size)
        answer = bytearray(size)
        for i, row in enumerate(zip(*(features[name] for name in classifier["features"]))):
            if row not in known:
                known[row] = classify(classifier["forest"], row)
            answer[i] = known[row]
        connection.sendall(answer)
